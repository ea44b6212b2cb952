/*
 * Draws one pattern as two or four drawTex_cut calls by halving its source rectangle vertically
 * (mode 0), horizontally (mode 1) or both ways (other modes), shifting x or y by the same amount
 * as the source offset.
 */
using UnityEngine;

public partial class gameSystem
{
	private void drawTexCutHalf(GameLib app, int ptn, int x, int y, int mode)
	{
		int[] ptn_arrg = new int[4];
		
		// all_ptn holds four entries per pattern, each masked to its low 16 bits: source x, source
		// y, width, height.
		int indx = ptn * 4;
		
		ptn_arrg[0] = app.all_ptn[indx + 0] & 0xffff;
		ptn_arrg[1] = app.all_ptn[indx + 1] & 0xffff;
		ptn_arrg[2] = app.all_ptn[indx + 2] & 0xffff;
		ptn_arrg[3] = app.all_ptn[indx + 3] & 0xffff;
		
		if (mode == 0)
		{
			// Odd heights round down here: a height of 7 gives a 3-row first piece, then 7 - 3 = 4
			// rows below it.
			ptn_arrg[3] = ptn_arrg[3] >> 1;
			
			drawTex_cut(app, app.all_idx[ptn] , x, y, 0, 0, 0, ptn_arrg);
			
			ptn_arrg[1] += ptn_arrg[3];
			y += ptn_arrg[3];
			// Re-reads the full height, since ptn_arrg[3] was halved in place.
			ptn_arrg[3] = (app.all_ptn[indx + 3] & 0xffff) - ptn_arrg[3];
			
			drawTex_cut(app, app.all_idx[ptn] , x, y, 0, 0, 0, ptn_arrg);
		}
		else if (mode == 1)
		{
			ptn_arrg[2] = ptn_arrg[2] >> 1;
			
			drawTex_cut(app, app.all_idx[ptn] , x, y, 0, 0, 0, ptn_arrg);
			
			ptn_arrg[0] += ptn_arrg[2];
			x += ptn_arrg[2];
			ptn_arrg[2] = (app.all_ptn[indx + 2] & 0xffff) - ptn_arrg[2];
			
			drawTex_cut(app, app.all_idx[ptn] , x, y, 0, 0, 0, ptn_arrg);
		  
		}
		else
		{
			
			int save_x = x;
			
			ptn_arrg[2] = ptn_arrg[2] >> 1;
			ptn_arrg[3] = ptn_arrg[3] >> 1;
			
			drawTex_cut(app,app.all_idx[ptn] , x, y, 0, 0, 0, ptn_arrg);
			
			ptn_arrg[0] += ptn_arrg[2];
			x += ptn_arrg[2];
			ptn_arrg[2] = (app.all_ptn[indx + 2] & 0xffff) - ptn_arrg[2];
			
			drawTex_cut(app,app.all_idx[ptn] , x, y, 0, 0, 0, ptn_arrg);
			
			
			// The lower row restarts at the pattern's left edge, both in x and in the source
			// offset.
			x = save_x;
			ptn_arrg[0] = app.all_ptn[indx]     & 0xffff;
			ptn_arrg[1] += ptn_arrg[3];
			y += ptn_arrg[3];
			ptn_arrg[3] = (app.all_ptn[indx + 3] & 0xffff) - ptn_arrg[3];
			
			drawTex_cut(app, app.all_idx[ptn] , x, y, 0, 0, 0, ptn_arrg);
			
			ptn_arrg[0] += ptn_arrg[2];
			x += ptn_arrg[2];
			ptn_arrg[2] = (app.all_ptn[indx + 2] & 0xffff) - ptn_arrg[2];
			
			drawTex_cut(app, app.all_idx[ptn] , x, y, 0, 0, 0, ptn_arrg);
		
		}
	}
}
