/*
 * Queues 2D draw requests for images, filled and outlined rectangles, lines, triangles, digit
 * sprites and font glyphs into shared per-frame request arrays indexed by req_cnt. Every primitive
 * writes vertices through set_vert, then colours, vertex count and flags, and finally increments
 * req_cnt, so call order sets depth order. Glyphs go into font_str_req_dict under the current
 * req_cnt instead. A clip rectangle, set with setClip and saved or restored with a push/pop stack,
 * trims unrotated images and rectangles. tex_font_put, tex_font_get and tex_font_dat_read build,
 * save and load a per-character metrics table; text drawing runs drawString, drawString_wt,
 * tex_font_req, then draw_dynamic_str_tex.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Globals;

public partial class gameSystem {

	// --------- start of texture font related -------- 
	void tex_font_init() {
		// The font's material texture is stored in TextureTable slot 199, the texture number that
		// tex_font_req later passes for every glyph.
		dynamic_font_tex_dict = new Dictionary<int,string>();
		font_str_req_dict = new Dictionary<int,FontStrReqPos>();
		tex_font_st = 0;
		tex_font_ed = 0;
		tex_font_res = Resources.Load("font/ume-pgc5") as Font;
		TextureTable[199] = (Texture2D)tex_font_res.material.mainTexture;
		// check whether dynamic font is enabled
		font_render_flg = 0;
		CharacterInfo cinfo;
		// If 'A' is available without a request, font_render_flg becomes 1; otherwise tex_font_req
		// and str_getWidth request each character before looking it up.
		if (tex_font_res.GetCharacterInfo('A',out cinfo)) {
			font_render_flg = 1;
		}
	}

	// put all texture string
	public void tex_font_put() {
		// GUI.skin.label is the skin's own style object, so the font, margin and padding set below
		// persist on it after this call.
		GUIStyle myLabelStyle = GUI.skin.label;
		int i;
		int xp = 1, yp = 1;
		int fonth;
		String buff;
		int width;
		// fonth is measured before the style's font is replaced, so it reflects the previous label
		// font.
		fonth = (int)myLabelStyle.CalcSize(new GUIContent("W")).y;
		GUI.color = new Color(1.0f,1.0f,1.0f,1.0f);
		myLabelStyle.font = tex_font_res;
		myLabelStyle.margin = new RectOffset(0,0,0,0);
		myLabelStyle.padding = new RectOffset(0,0,0,0);
		// Characters from tex_font_st are laid out in rows starting at (1,1) with 2-pixel gaps,
		// stopping once another row would not fit the camera height; tex_font_ed marks the first
		// character not drawn, so tex_font_get can replay this batch.
		for (i = tex_font_st;i < tex_font_str.Length && yp <= camera.pixelHeight-(fonth+1);) {
			buff = tex_font_str.Substring(i,1);
			width = (int)myLabelStyle.CalcSize(new GUIContent(buff)).x;
			// Zero-width characters borrow the width of "I" so each still gets its own cell.
			if (width == 0) {
				width = (int)myLabelStyle.CalcSize(new GUIContent("I")).x;
			}
			// When the cell does not fit, the row wraps without advancing i, so the same character
			// is retried at the start of the next row.
			if (xp <= camera.pixelWidth-(width+1)) {
				GUI.Label(new Rect(xp,yp,xp+width,yp+fonth),buff);
				xp += width+2;

				tex_font_tbl[i][2] = width;
				tex_font_tbl[i][3] = fonth;
				i++;
			}
			else {
				xp = 1;
				yp += fonth+2;
			}
		}
		tex_font_ed = i;
  }

	// get all string from rendering window status
	public void tex_font_get() {
		int i,j,k,r;
		int xp = 1, yp = 1;
		int width, height, px;
		// Reads the rendered screen back and replays the exact xp/yp stepping of tex_font_put,
		// using stored widths, so each cell lines up with where its character was drawn; it must
		// run after tex_font_put has rendered the same batch.
		int fonth = tex_font_tbl[0][3];
		Texture2D tex2d = new Texture2D((int)camera.pixelWidth,(int)camera.pixelHeight,TextureFormat.ARGB32,false);
		tex2d.ReadPixels(new Rect(0,0,camera.pixelWidth,camera.pixelHeight),0,0);
		tex2d.Apply();
		Color[] cols = tex2d.GetPixels(0);
		for (i = tex_font_st;i < tex_font_ed;) {
			String	buff = tex_font_str.Substring(i,1);
			width = tex_font_tbl[i][2];
			// Pixel rows run bottom-up, hence pixelHeight-1-yp; moving one screen row down
			// subtracts pixelWidth. Example: 640x480 camera, xp=1, yp=1 gives px = 478*640+1 =
			// 305921.
			px = ((int)camera.pixelHeight-1-yp) *(int)camera.pixelWidth+xp;
			if (xp <= camera.pixelWidth-(width+1)) {
				// Four scans find the ink bounds from red>0: leftmost column into [0] (starting at
				// -1 to catch one pixel of overhang), ink width into [6], top row into [1] and ink
				// height into [7]. Assigning the loop bound to j ends the outer loop after the
				// break. Example: ink in columns 2..7 gives [0]=2, [6]=7+1-2=6.
				for (j = -1;j < width;j++) {
					r = px+j;
					for (k = 0;k < fonth;k++) {
						if (cols[r].r > 0) {
							tex_font_tbl[i][0]=  j;
							j=  width;
							break;
						}
						r-= (int)camera.pixelWidth;
					}
				}
				for (j = width;j >= 0;j--) {
					r = px+j;
					for (k = 0;k < fonth;k++) {
						if (cols[r].r > 0) {
							tex_font_tbl[i][6]=  j+1-tex_font_tbl[i][0];
							j=  -1;
							break;
						}
						r-= (int)camera.pixelWidth;
					}
				}

				for (j = -1;j < fonth;j++) {
					r = px-j*(int)camera.pixelWidth;
					for (k = 0;k < width;k++) {
						if (cols[r].r > 0 && cols[r].r > 0.01f) {
							tex_font_tbl[i][1]=  j;
							j=  fonth;
							break;
						}
						r++;
					}
				}
				for (j = fonth;j >= 0;j--) {
					r = px-j*(int)camera.pixelWidth;
					for (k = 0;k < width;k++) {
						if (cols[r].r > 0) {
							tex_font_tbl[i][7]=  j+1-tex_font_tbl[i][1];
							j=  -1;
							break;
						}
						r++;
					}
				}

				xp+= width+2;
				i++;

			}
			else {
				xp = 1;
				yp += fonth+2;
			}
		}
		// Advancing tex_font_st lets repeated put/get passes cover the whole string in batches;
		// only after the last batch does the packing pass below run.
		tex_font_st = tex_font_ed;
		tex2d = null;
		cols = null;
		if (tex_font_st == tex_font_str.Length) {
			int yc = 0;
			// Walks the font texture's own alpha in the same row order: for each glyph with ink
			// width above 0, it finds the next column holding alpha within height+1 rows and
			// stores that x in [4] and the first inked row in [5]. Glyphs with zero ink width are
			// skipped.
			tex2d = (Texture2D)tex_font_res.material.mainTexture;
			cols = tex2d.GetPixels(0);
			xp = 1;
			yp = 1;
			for (i = 0;i < tex_font_str.Length;) {
				width = tex_font_tbl[i][6];
				height = tex_font_tbl[i][7];
				if (width > 0) {
					bool flg = false;
					if (xp <= tex2d.width-(width+1)) {
						px = (tex2d.height-1-yp ) * tex2d.width+xp;
						for (j = 0;j < width;j++) {
							r = px+j;
							for (k = 0;k < height+1;k++) {
								if (cols[r].a > 0) {
									xp+=  j;
									j = width;
									flg = true;
									break;
								}
								r-= tex2d.width;
							}
						}
					}
					if (flg == true) {
						int bofs = 0;
						tex_font_tbl[i][4] = xp;
						px = (tex2d.height-1-yp ) * tex2d.width+xp;
						for (k = 0;k < height;k++) {
							r = px-k*tex2d.width;
							for (j = 0;j < width;j++) {
								if (cols[r].a > 0) {
									bofs = k;
									k = height;
									break;
								}
								r++;
							}
						}
						tex_font_tbl[i][5] = yp+bofs;
						xp+= width+1;
						// yc tracks the lowest extent of glyphs on the current row; when no ink is
						// found, the scan restarts at yc and steps down to the next row containing
						// alpha.
						if (yp+height+1 > yc) {
							yc= yp+height+1;
						}
						i++;
					} else {
						xp = 1;
						yp = yc;
						px = (tex2d.height-1-yp ) * tex2d.width;
						for (k = 0;k < tex2d.height-yp;k++) {
							r = px-k*tex2d.width;
							for (j = 0;j < tex2d.width;j++) {
								if (cols[r].a > 0) {
									yp+=  k;
									k = tex2d.height;
									break;
								}
								r++;
							}
						}
					}
				} else {
					i++;
				}
			}
			// Each character stores 8 values of 2 bytes each through set_s_data_buff, for example
			// 100 characters give 1600 bytes, in the layout tex_font_dat_read expects.
			int data_len = tex_font_str.Length*8*2;
			byte[] data_tbl = new byte[data_len];
			// write texture font parameter
			r = 0;
			for (i = 0;i < tex_font_str.Length;i++) {
				for (j = 0;j < 8;j++) {
					set_s_data_buff(tex_font_tbl[i][j],data_tbl,r);
					r+= 2;
				}
			}
			sysFile.fwrite("Assets/Resources/font/font_dat.bytes",data_tbl,data_len);
		}
	}

	// read font parameter
	void tex_font_dat_read() {
		int	i,j;
		int data_p = 0;
		int data_len = tex_font_str.Length*8*2;
		int rbytes;
		byte[] data_tbl = new byte[data_len];
		data_tbl = sysFile.fread("font/font_dat");
		rbytes = data_tbl.Length;
		// The table is filled only when the byte count matches exactly, so a file built for a
		// different tex_font_str length leaves tex_font_tbl unchanged.
		if (data_len == rbytes) {
			for (i = 0;i < tex_font_str.Length;i++) {
				for (j = 0;j < 8;j++) {
					tex_font_tbl[i][j] = get_s_data_buff(data_tbl,data_p);
					data_p+= 2;
				}
			}
		}
	}

	// texture font request
	void tex_font_req(String str,float x,float y,Color col) {
		int i;
		float sx;
		// Glyphs are scaled relative to a base size of 22, for example font_size 11 gives sx 0.5.
		sx = font_size/22.0f;
		for (i = 0;i < str.Length;i++) {
			if (font_render_flg == 0) {
				tex_font_res.RequestCharactersInTexture(str.Substring(i,1));
			}
			CharacterInfo cinfo;
			// Characters the font cannot supply are skipped without advancing x. U+3000
			// (ideographic space) advances a fixed 22*sx instead of its glyph width.
			if (tex_font_res.GetCharacterInfo(str[i] ,out cinfo)) {
				draw_dynamic_str_tex(199,x,y,sx,sx,col,0,cinfo);
				if (str[i] == 0x3000) {
					x+= 22*sx;
				}
				else {
					x+= cinfo.width * sx;
				}
			}
		}
	}

	// get "String" width
	int str_getWidth(String str)
	{
		int i;
		float sx;
		float w = 0;
		sx = font_size/22.0f;
		for (i = 0;i < str.Length;i++) {
			if (font_render_flg == 0) {
				tex_font_res.RequestCharactersInTexture(str.Substring(i,1));
			}
			CharacterInfo cinfo;
			if (tex_font_res.GetCharacterInfo(str[i] ,out cinfo)) {
				w+= cinfo.width;
			}
		}
		// Widths are summed unscaled, then scaled and rounded once, for example w=21 and sx=0.5
		// give (int)(10.5+0.5)=11.
		return (int)(w*sx+0.5f);
	}
	// get "String(char)" height
	int str_getHeight()
	{
		float sx;
		sx = font_size/22.0f;
		// The height depends only on font_size, not on the characters, for example font_size 16
		// gives 16.
		return (int)(22*sx+0.5f);
	}
	// --------- end of texture font related -------- 

	void set_vert(Vector3[] vert,float x0,float y0,float x1,float y1,float x2,float y2,float x3,float y3) {
		// req_cnt becomes z, so later requests get larger depth values; draw_ofx and draw_ofy
		// shift every vertex.
		vert[0] = new Vector3(x0+draw_ofx,y0+draw_ofy,req_cnt);
		vert[1] = new Vector3(x1+draw_ofx,y1+draw_ofy,req_cnt);
		vert[2] = new Vector3(x2+draw_ofx,y2+draw_ofy,req_cnt);
		vert[3] = new Vector3(x3+draw_ofx,y3+draw_ofy,req_cnt);
	}
	void roll_vert(Vector3[] vert,float roll,float rcx,float rcy) {
		// The pivot gets the same draw offset because the vertices already include it. Example:
		// roll 90 with a vertex at dx=1, dy=0 gives rx=rcx and ry=rcy-1.
		rcx += draw_ofx;
		rcy += draw_ofy;
		for (int i = 0; i < 4; i++) {
			float dx = vert[i].x - rcx;
			float dy = vert[i].y - rcy;
			float rx = (float)(rcx + (dx * Math.Cos(toRadians(roll)) + dy * Math.Sin(toRadians(roll)) ));
			float ry = (float)(rcy - (dx * Math.Sin(toRadians(roll)) - dy * Math.Cos(toRadians(roll)) ));
			vert[i] = new Vector3(rx,ry,vert[i].z);
		}
	}
	void set_uv(Vector2[] uv,int tno,float x,float y,float w,float h,int hanten) {
		// Pixel coordinates become UVs with V flipped (1 - y/height), and each edge is pulled
		// inward by pofs pixels. Example: width 256, x=0, w=32, pofs=0.5 gives u from about 0.002
		// to 0.123.
		float x0 = (x+pofs)/TextureTable[tno].width;
		float y0 = 1.0f-(y+pofs)/TextureTable[tno].height;
		float x1 = (x+w-pofs)/TextureTable[tno].width;
		float y1 = 1.0f-(y+h-pofs)/TextureTable[tno].height;
		// A nonzero hanten swaps the left and right u values, mirroring the image horizontally.
		if (hanten == 0) {
			uv[0] = new Vector2(x0,y0);
			uv[1] = new Vector2(x1,y0);
			uv[2] = new Vector2(x1,y1);
			uv[3] = new Vector2(x0,y1);
		}
		else {
			uv[0] = new Vector2(x1,y0);
			uv[1] = new Vector2(x0,y0);
			uv[2] = new Vector2(x0,y1);
			uv[3] = new Vector2(x1,y1);
		}
	}
	void drawImage(int tno,float x,float y,float u,float v,float w,float h,float sx,float sy,float roll,int rcx,int rcy,Color col,int flg,int hanten) {
		// draw_pofs moves the origin up-left and enlarges the size by the same amount.
		x -= draw_pofs;
		y -= draw_pofs;
		w += draw_pofs;
		h += draw_pofs;
		// Clipping applies only to unrotated images. With hanten set, a left trim leaves u alone
		// and a right trim moves u instead, because the source is mirrored. Example: clip right
		// edge 100, x=80, w=40, sx=1 gives w=20.
		if (clip_enable_flg && roll==0) {
			if (x < clip_x) {
				w -= clip_x-x;
				if (hanten == 0) {
					u+= clip_x-x;
				}
				x = clip_x;
			}
			if (y < clip_y) {
				h -= clip_y-y;
				v+= clip_y-y;
				y = clip_y;
			}
			if (x+w*sx > clip_x+clip_w) {
				if (hanten != 0) {
					u += w-(clip_x+clip_w - x)/sx;
				}
				w = (clip_x+clip_w - x)/sx;
			}
			if (y+h*sy > clip_y+clip_h) {
				h = (clip_y+clip_h - y)/sy;
			}
			// A fully clipped image queues nothing and leaves req_cnt unchanged.
			if (w <= 0 || h <= 0) {
				return;
			}
		}
		int i;
		float x1 = x+w*sx;
		float y1 = y+h*sy;
		req_tno[req_cnt] = tno;
		set_vert(req_vert[req_cnt],x,y,x1,y,x1,y1,x,y1);
		if (roll != 0) {
			// The angle becomes 360-roll before rotation, and the pivot (rcx,rcy) is given in
			// source pixels scaled by sx and sy.
			roll = 360-roll;
			roll_vert(req_vert[req_cnt],roll,x+rcx*sx,y+rcy*sy);
		}
		set_uv (req_uv[req_cnt],tno,u,v,w,h,hanten);
		for (i = 0;i < 4;i++) {
			req_col[req_cnt][i] = col;
		}
		req_vcnt[req_cnt] = 4;
		// Bit 0 is set for textured requests; the untextured primitives store flg|0, so for them
		// bit 0 comes only from the caller.
		req_flg[req_cnt] = flg|1;
		req_cnt++;
	}
	void fillRect(float x,float y,float w,float h,int flg,Color col0,Color col1,Color col2,Color col3) {
		// Colours follow the set_vert corner order: top-left, top-right, bottom-right,
		// bottom-left.
		if (clip_enable_flg) {
			if (x < clip_x) {
				w -= clip_x-x;
				x = clip_x;
			}
			if (y < clip_y) {
				h -= clip_y-y;
				y = clip_y;
			}
			if (x+w > clip_x+clip_w) {
				w = clip_x+clip_w - x;
			}
			if (y+h > clip_y+clip_h) {
				h = clip_y+clip_h - y;
			}
			if (w <= 0 || h <= 0) {
				return;
			}
		}
		float x1 = x+w;
		float y1 = y+h;
		set_vert(req_vert[req_cnt],x,y,x1,y,x1,y1,x,y1);
		req_col[req_cnt][0] = col0;
		req_col[req_cnt][1] = col1;
		req_col[req_cnt][2] = col2;
		req_col[req_cnt][3] = col3;
		req_vcnt[req_cnt] = 4;
		req_flg[req_cnt] = flg|0;
		req_cnt++;
	}
	void drawRect(float x,float y,float w,float h,Color col) {
		drawLine(x,y,x+w,y,col);
		drawLine(x,y+h,x+w,y+h,col);
		drawLine(x,y,x,y+h,col);
		drawLine(x+w,y,x+w,y+h,col);
	}
	void fillTriangle(float x0,float y0,float x1,float y1,float x2,float y2,int flg,Color col0,Color col1,Color col2) {
		// SPR_BLEND_ADD is replaced by the KEY_DIR_3 value, as fillRect_halfRGB and fill_gradation
		// also do. The unused fourth vertex is written but the vertex count is 3.
		if (flg == Def.SPR_BLEND_ADD) {
			flg = KEY_DIR_3;
		}
		set_vert(req_vert[req_cnt],x0,y0,x1,y1,x2,y2,0,0);
		req_col[req_cnt][0] = col0;
		req_col[req_cnt][1] = col1;
		req_col[req_cnt][2] = col2;
		req_vcnt[req_cnt] = 3;
		req_flg[req_cnt] = flg|0;
		req_cnt++;
	}
	void drawTriangle(float x0,float y0,float x1,float y1,float x2,float y2,int flg,Color col) {
		if (flg == Def.SPR_BLEND_ADD) {
			flg = KEY_DIR_3;
		}
		drawLine(x0,y0,x1,y1,col,1,flg);
		drawLine(x1,y1,x2,y2,col,1,flg);
		drawLine(x0,y0,x2,y2,col,1,flg);
	}
	void drawLine(float x0,float y0,float x1,float y1,Color col,float h,int flg) {
		// Builds a quad of thickness h running along +x from the start point, then rotates it by
		// the segment's angle in degrees. Example: (0,0) to (3,4) gives len 5+1.4=6.4 and an angle
		// of about -53.13, which turns the far end down-right toward (3.84,5.12). Lines and
		// triangles are not clipped.
		y0 =y0- (h/2)+0.5f;
		y1 =y1- (h/2)+0.5f;
		int i;
		float len = (float)Math.Sqrt((x1-x0)*(x1-x0)+(y1-y0)*(y1-y0)) +1.4f;
		float x2 = x0+len;
		float y2 = y0+h;
		float radian = (float)(Math.Atan2(y0-y1,x1-x0)/(Math.PI/180));
		set_vert(req_vert[req_cnt],x0,y0,x2,y0,x2,y2,x0,y2);
		if (radian != 0) {
			roll_vert(req_vert[req_cnt],radian,x0+0.5f,y0+(h/2));
		}
		for (i = 0;i < 4;i++) {
			req_col[req_cnt][i] = col;
		}
		req_vcnt[req_cnt] = 4;
		req_flg[req_cnt] = flg|0;
		req_cnt++;
	}
	void drawLine(float x0,float y0,float x1,float y1,Color col) {
		drawLine(x0,y0,x1,y1,col,1,0);
	}
	void setClip(int x,int y,int sx,int sy) {
		// Clamps the rectangle to the display, for example x=-10, sx=50 becomes x=0, sx=40.
		// Neither setter changes clip_enable_flg.
		if (x < 0) {
			sx+= x;
			x = 0;
		}
		if (y < 0) {
			sy+= y;
			y = 0;
		}
		if (x+sx > game_disp_width) {
			sx = game_disp_width - x;
		}
		if (y+sy > game_disp_height) {
			sy = game_disp_height - y;
		}
		clip_x = x;
		clip_y = y;
		clip_w = sx;
		clip_h = sy;
	}
	void setClip2(int x,int y,int sx,int sy) {
		clip_x = x;
		clip_y = y;
		clip_w = sx;
		clip_h = sy;
	}
	void setClipPush() {
		// The fixed-size save_clip stack has no bounds check, so pushes and pops must be balanced.
		// A pop reapplies the saved values through setClip, so they are clamped again.
		save_clip[save_clip_idx][0] = clip_x;
		save_clip[save_clip_idx][1] = clip_y;
		save_clip[save_clip_idx][2] = clip_w;
		save_clip[save_clip_idx][3] = clip_h;
		save_clip_idx++;
	}
	void setClipPop() {
		save_clip_idx--;
		setClip(save_clip[save_clip_idx][0],save_clip[save_clip_idx][1],save_clip[save_clip_idx][2],save_clip[save_clip_idx][3]);
	}

	public void req_end() {
		// Values 0 and 1 pass through unchanged; larger layers are stored minus one in
		// end_cam_layer.
		int layer = cam_layer;
		if (layer>1) {
			layer--;
		}
		end_cam_layer = layer;
	}

	void setColor(int rgb) {
		// Unpacks 0xRRGGBB into req_col2, for example 0xFF8000 gives (1, 0.502, 0). The overload
		// below takes alpha from 0 to 255.
		req_col2 = new Color((rgb>>16&0xff)/255.0f, (rgb>>8&0xff)/255.0f, ((rgb&0xff))/255.0f, 1.0f);
	}
	void setColor(int rgb,int a) {
		req_col2 = new Color((rgb>>16&0xff)/255.0f, (rgb>>8&0xff)/255.0f, ((rgb&0xff))/255.0f,a/255.0f);
	}
	int ptn_getWidth(int num) {
		// Numbers 200 and above index gameLibWork.all_ptn, which holds four ints per pattern (u,
		// v, w, h), for example 203 reads entries 12..15. Lower numbers are texture numbers
		// covering the whole texture.
		if (num >= 200) {
			num -= 200;
			return gameLibWork.all_ptn[num*4+2];
		}
		else {
			return tex_getWidth(num);
		}
	}
	int ptn_getHeight(int num) {
		if (num >= 200) {
			num -= 200;
			return gameLibWork.all_ptn[num*4+3];
		}
		else {
			return tex_getHeight(num);
		}
	}
	void _drawImage_f(int num, int x, int y, float perx, float pery, float alpha, float rgb_alpha) {
		int tno;
		float w,h,u,v;
		if (num >= 200) {
			num -= 200;
			// A pattern's texture is found in two steps, through all_idx and then all_img.
			tno = all_img[(int)gameLibWork.all_idx[num]];
			w = gameLibWork.all_ptn[num*4+2];
			h = gameLibWork.all_ptn[num*4+3];
			u = gameLibWork.all_ptn[num*4+0];
			v = gameLibWork.all_ptn[num*4+1];
		}
		else {
			tno = num;
			w = ptn_getWidth(num);
			h = ptn_getHeight(num);
			u = 0;
			v = 0;
		}
		drawImage(tno, x,y,u,v,w,h,perx,pery, 0, 0,0, new Color(rgb_alpha,rgb_alpha,rgb_alpha,alpha), 0, 0);
	}
	void _drawImage(int num, int x, int y, int perx , int pery, int alpha, int rgb_alpha) {
		// Percentages map to 1.0 at 100; rgb_alpha scales all three colour channels equally.
		_drawImage_f(num, x,y,perx / 100.0f, pery / 100.0f, alpha / 100.0f, rgb_alpha / 100.0f);
	}
	void _drawImage(int num, int x, int y, int perx , int pery) {
		_drawImage(num, x,y,perx, pery, 100, 100);
	}
	void _drawImage(int num, int x, int y) {
		_drawImage(num, x,y,100, 100);
	}
	void _drawImageCenter(int num,int x,int y) {
		x -= ptn_getWidth(num)/2;
		_drawImage(num,x,y);
	}

	void fillRect(int x,int y,int w,int h,int flg) {
		fillRect(x,y,w,h,flg,req_col2,req_col2,req_col2,req_col2);
	}

	void __fillRect(int x, int y, int w, int h) {
		fillRect(x,y,w,h,0);
	}

	void fillRect_half(int x,int y,int w,int h,int alpha) {
		// This alpha is a 0-100 percentage, while fillRect_halfRGB takes 0-255 and fill_gradation
		// takes percentages.
		Color col = new Color(req_col2.r, req_col2.g, req_col2.b, alpha/100.0f);
		fillRect(x,y,w,h,0,col,col,col,col);
	}
	void fillRect_halfRGB(int x, int y, int w, int h, int rgb, int alpha, int blend) {
		float r = ((rgb>>16)&0xff) / 255.0f;
		float g = ((rgb>>8)&0xff) / 255.0f;
		float b = (rgb&0xff) / 255.0f;
		Color col = new Color(r, g, b, alpha/255.0f);
		int bln = 0;
		if (blend == Def.SPR_BLEND_ADD) {
			bln = KEY_DIR_3;
		}
		fillRect(x,y,w,h,bln,col,col,col,col);
	}
	void fill_gradation(int x,int y,int w,int h,int rgb0,int rgb1,int alpha0,int alpha1,int blend,int vec) {
		Color col0 = new Color(((rgb0>>16)&0xff) / 255.0f, ((rgb0>>8)&0xff) / 255.0f, (rgb0&0xff) / 255.0f, alpha0/100.0f);
		Color col1 = new Color(((rgb1>>16)&0xff) / 255.0f, ((rgb1>>8)&0xff) / 255.0f, (rgb1&0xff) / 255.0f, alpha1/100.0f);
		int	bln = 0;
		if (blend == Def.SPR_BLEND_ADD) {
			bln = KEY_DIR_3;
		}
		// vec 0 blends from top (col0) to bottom (col1); any other value blends from left to
		// right.
		if (vec == 0) {
			fillRect(x,y,w,h,bln,col0,col0,col1,col1);
		}
		else {
			fillRect(x,y,w,h,bln,col0,col1,col1,col0);
		}
	}
	void drawRect(int x,int y,int w,int h) {
		drawRect(x,y,w,h,req_col2);
	}
	void drawLine(int x0,int y0,int x1,int y1) {
		drawLine(x0,y0,x1,y1,req_col2);
	}
	void drawLineWidth(int x,int y,int w) {
		// Ends at x+w-1, so w is an inclusive pixel span.
		drawLine(x,y,x+w-1,y);
	}
	void drawLineHeight(int x,int y,int h) {
		drawLine(x,y,x,y+h-1);
	}
	void num_draw_sub(int num,int x,int y,int x_size,int keta,bool zero_flg,int base_ptn,int mode) {
		int		dat = 0;
		int		dv = 1;
		bool	zero = false;
		int strpos = 0;
		int orgin = num;
		int prt = -999;
		// Draws keta digits from the most significant, using pattern base_ptn+digit. Leading zeros
		// are skipped unless zero_flg is set, but their positions still advance, and the last
		// digit is always drawn. Example: -45 with keta 4 draws 4 and 5 in the third and fourth
		// slots. Values wider than keta leave the excess in the first digit, for example 1234 with
		// keta 3 gives first dat 12.
		num = j_abs(num);
		for (int i = 0; i < keta - 1; i++) {
			dv *=  10;
		}
		for (int i = 0;i < keta;i++) {
			dat = num/dv;
			num -= dat*dv;
			dv/= 10;
			if ((dat != 0) || (zero_flg == true) || zero == true || (i == (keta - 1))) {
				if (prt == -999) {
					prt = x+strpos;
				}
				_drawImage(base_ptn+dat,x+strpos,y);
				zero = true;
			}
			x+= x_size;
		}
		// In mode 1, pattern 10 (positive) or 11 (negative) is placed 6 pixels left of the first
		// drawn digit; zero gets neither.
		if (mode == 1) {
			if (orgin > 0) {
				_drawImage(10,prt-6,y);
			}
			else if (orgin < 0) {
				_drawImage(11,prt-6,y);
			}
		}
	}
	void num_draw(int num,int x,int y,int x_size,int keta,bool zero_flg,int base_ptn) {
		num_draw_sub(num,x,y,x_size,keta,zero_flg,base_ptn,0);
	}
	void num_draw_center(int num,int x,int y,int x_size,int keta,bool zero_flg,int base_ptn) {
		int slen;
		String buff = String.Empty;
		buff += num;
		slen = buff.Length;
		// Shifts x by half the unused field width, counting a '-' sign in the length. Example:
		// keta 5, x_size 10, num 123 gives x -= 10, cancelling the two skipped leading slots.
		x -= (x_size * keta - x_size*slen)/2;
		num_draw(num,x,y,x_size,keta,zero_flg,base_ptn);
	}

	// ****  String/Char Functions
	void font_init() {
		set_font_type(0);
	}
	void set_font_type(int type) {
		// Types other than 0 and 1 leave font_size unchanged.
		switch (type) {
		case 0:
			if (japan == true) {
				font_size = KEY_DIR_7;
			}
			else {
				font_size = KEY_DIR_5;
			}
			break;
		case 1:
			if (japan == true) {
				font_size = 14;
			}
			else {
				font_size = KEY_DIR_0;
			}
			break;
		}
	}
	void set_font_type_eng(int size) {
		if (japan == false) {
			font_size = size;
		}
	}
	void set_font_type2(int size) {
		font_size = size;
	}
	int drawString_sub(String str, int x, int y,bool write_flg,int moji_max) {
		String	hyouji_str = String.Empty;
		int hyouji_cnt = 0;
		Color req_col3 = req_col2;
		// A null string returns 0 rather than x. Otherwise at most moji_max characters are kept,
		// drawn when write_flg is set, and the returned x is advanced by their width; req_col2 is
		// restored afterward.
		if (str == null) {
			return 0;
		}
		for (int i = 0;i < str.Length;i++) {
			char pos1 = str[i];
			if (hyouji_cnt >= moji_max) {
				continue;
			}
			hyouji_str = hyouji_str+pos1;
			hyouji_cnt++;
			if (hyouji_cnt >= moji_max) {
				break;
			}
		}
		if (hyouji_str != String.Empty) {
			if (write_flg == true) {
				drawString_wt(hyouji_str,x,y);
			}
			x+= str_getWidth(hyouji_str);
		}
		req_col2 = req_col3;
		return x;
	}

	void drawString(String str,int x, int y) {
		drawString_sub(str,x,y,true,255);
	}

	void drawString_wt(String str,int x, int y) {
		y += fonty;
		if (bold_flg == true) {
			// bold_type 1 first queues four copies offset one pixel in bold_col, so the main pass,
			// queued last with a higher req_cnt, sits on top of that outline.
			if (bold_type == 1) {
				// bold type kage
				Color kage_col = new Color(((bold_col>>16)&0xff) / 255.0f, ((bold_col>>8)&0xff) / 255.0f, (bold_col&0xff) / 255.0f, 1.0f);
				tex_font_req(str,x-1,y, kage_col);
				tex_font_req(str,x+1,y, kage_col);
				tex_font_req(str,x,y-1, kage_col);
				tex_font_req(str,x,y+1, kage_col);
			}
		}
		tex_font_req(str,x,y, req_col2);
	}

	void _drawStringCenter(String str,int x, int y) {
		// Centring subtracts half the width; drawStringRight subtracts the whole width.
		x -= str_getWidth(str)/2;
		drawString(str,x,y);
	}

	void drawStringRight(String str,int x, int y) {
		x -= str_getWidth(str);
		drawString(str,x,y);
	}

	void draw_dynamic_str_tex(int tno,float x,float y,float sx,float sy,Color col,int flg,CharacterInfo cinfo) {
		float x1,x2,y2;
		x -= draw_pofs;
		y -= draw_pofs;
		// Converts the glyph's vert rectangle into a screen box scaled by sx (sy only for height)
		// and saves it with the current clip rectangle. Dictionary.Add throws on a repeated key,
		// so req_cnt must not repeat while entries remain.
		Rect vert = cinfo.vert;
		x1 = x + vert.x * sx;
		y = y - vert.y * sx;
		x2 = x1 +vert.width * sx;
		y2 = y - vert.height * sy;
		FontStrReqPos	font_str_pos = new FontStrReqPos();
		font_str_pos.x = x1;
		font_str_pos.y = y;
		font_str_pos.Right = x2;
		font_str_pos.Bottom = y2;
		font_str_pos.col = col;
		font_str_pos.flg = flg;
		font_str_pos.str = ((char)cinfo.index).ToString();
		font_str_pos.cx = clip_x;
		font_str_pos.cy = clip_y;
		font_str_pos.cw = clip_w;
		font_str_pos.ch = clip_h;
		font_str_req_dict.Add(req_cnt,font_str_pos);
		req_cnt++;
	}
}
