/*
 * Loads a map's tile grid, extra-data grid and enemy grid from binary resources into GameLib
 * arrays, builds passability bits along the way, and sets up the map's images and walk tables.
 * map_ex_ptn_tbl_get tests map_data, so it relies on map_ptn_tbl_get having filled that grid
 * first. All three loaders parse app.any_buff, so each must finish reading its file before the
 * next load overwrites the buffer. The rest draws numbers and the clock from sprite patterns,
 * erases battle shadows, packs 48-bit counters into three shorts, chooses BGM, draws the dialogue
 * history screen and resets state for a new game or map.
 */
using UnityEngine;

public partial class gameSystem {
    //------------------------------------------------------------//
    private void map_ptn_tbl_get( GameLib app             // 親クラス
                                ,int      map_num         // マップ番号
                                ,int      pla_num
    ){
        int i,j,k;
        int psF = 0;
        int trR = 0;
        int ofX = 0;
        int ofY = 0;
        int mcnt = 4;
        sbyte pnt;
        // Retries the load up to 100 times while the reader returns 0; a positive result ends the
        // loop with the width and height taken from the file header.
        while(psF == 0 && trR < 100){
            string strF = string.Format("mbin_{0:D3}",map_ptn_chg_tbl[map_idx_get(app,map_num,pla_num)][0]);
            psF = dataset_read_name( app
                                    ,strF
                                    ,map_ptn_chg_tbl[map_idx_get(app,map_num,pla_num)][1]
                                    ,app.any_buff                       // バッファー
                                    ,0                                  // とりあえず使わない方にロード
            );
            if(psF > 0){
                app.scr_min_x = app.scr_min_y = 0;
                // The header is two little-endian 16-bit values, width then height, so the tile
                // bytes start at offset 4 (mcnt).
                app.map_size_x  = (short)((app.any_buff[0] & 0xff) + ((app.any_buff[1] & 0xff) << 8));
                app.map_size_y  = (short)((app.any_buff[2] & 0xff) + ((app.any_buff[3] & 0xff) << 8));
            }
            else{
                trR++;
            }
        }
        if(trR >= 100){
            // If every try failed, the size is 0, so no tile bytes are read and only the border
            // below can be written.
            app.map_size_x = app.map_size_y = 0;
        }
        // Map index 0 gets a 12-cell border of tile 46 on every side, written to rows 0-11 and
        // 222-233 and to columns 0-11 and 222-233. The file's tiles are then shifted by 12 cells
        // (ofX, ofY).
        if(map_idx_get(app,map_num,pla_num) == 0){
            for(k = 0;k < 12;k++){
                for(i = 0;i < (app.map_size_x + 24);i++){
                    app.map_data[i][k] = 46;
                    if(i %  2 == 0)  for(j = 0;j<2;j++) app.map_atr_data[i/ 2][k*2+j] = 0;
                    if(46 >= map_hit_tbl[map_png_tbl[map_num][0]][pla_num]){
                        // The shift is 6 - ((i%2)*4 + (j%2)*2), because subtraction binds tighter
                        // than <<. An even column sets bits 6 and 4 and an odd column sets bits 2
                        // and 0, in both rows k*2 and k*2+1, so one byte holds two tiles as 2x2
                        // sub-cells.
                        for(j = 0;j < 4;j++) app.map_atr_data[i/2][k*2+j/2] |= (sbyte)(1 << 6 - ((i%2)*4+(j%2)*2));
                    }
                }
            }
            for(k = 222;k < 222+12;k++){
                for(i = 0;i < (app.map_size_x + 24);i++){
                    app.map_data[i][k] = 46;
                    if(i %  2 == 0)  for(j = 0;j<2;j++) app.map_atr_data[i/ 2][k*2+j] = 0;
                    if(46 >=map_hit_tbl[map_png_tbl[map_num][0]][pla_num]){
                        for(j = 0;j < 4;j++) app.map_atr_data[i/2][k*2+j/2] |= (sbyte)(1 << 6 - ((i%2)*4+(j%2)*2));
                    }
                }
            }
            for(k = 12;k < (app.map_size_y + 12);k++){
                for(i = 0;i < 12;i++){
                    app.map_data[i][k] = 46;
                    if(i %  2 == 0)  for(j = 0;j<2;j++) app.map_atr_data[i/ 2][k*2+j] = 0;
                    if(46 >=map_hit_tbl[map_png_tbl[map_num][0]][pla_num]){
                        for(j = 0;j < 4;j++) app.map_atr_data[i/2][k*2+j/2] |= (sbyte)(1 << 6 - ((i%2)*4+(j%2)*2));
                    }
                }
            }
            for(k = 12;k < (app.map_size_y + 12);k++){
                for(i = 222;i < 222+12;i++){
                    app.map_data[i][k] = 46;
                    if(i %  2 == 0) for(j = 0;j<2;j++) app.map_atr_data[i/ 2][k*2+j] = 0;
                    if(46 >=map_hit_tbl[map_png_tbl[map_num][0]][pla_num]){
                        for(j = 0;j < 4;j++) app.map_atr_data[i/2][k*2+j/2] |= (sbyte)(1 << 6 - ((i%2)*4+(j%2)*2));
                    }
                }
            }
            ofX = 12;
            ofY = 12;
        }
        // Copies the tiles row by row, x inner, from byte 4 onward, and stores each byte as sbyte.
        for(k = ofY;k < (ofY + app.map_size_y);k++){
            for(i = ofX;i < (ofX + app.map_size_x);i++){
                pnt = (sbyte)(app.any_buff[mcnt++] & 0xff);
                app.map_data[i][k] = pnt;
                if(map_idx_get(app,map_num,pla_num) == 0){
                    // 通行情報の設定
                    if(i %  2 == 0)  for(j = 0;j<2;j++) app.map_atr_data[i/ 2][k*2+j] = 0;
                    // A tile counts as blocked when it reaches the threshold for this map and
                    // pla_num, or when it is negative, which happens for any byte of 128 or more
                    // after the sbyte cast.
                    if(pnt >=map_hit_tbl[map_png_tbl[map_num][0]][pla_num]
                      || pnt < 0){
                        for(j = 0;j < 4;j++) app.map_atr_data[i/2][k*2+j/2] |= (sbyte)(1 << 6 - ((i%2)*4+(j%2)*2));
                    }
                }
                else{
                    // 通行情報の設定
                    if(i %  4 == 0)  app.map_atr_data[i/4][k] = 0;
                    if(pnt >=map_hit_tbl[map_png_tbl[map_num][0]][pla_num]
                      || pnt < 0){
                        app.map_atr_data[i/ 4][k] |= (sbyte)(1 << (6 - ((i%4)*2)));
                    }
                }
            }
        }
        // Adds both borders to the stored size. For example, a 100-wide file on index 0 becomes
        // 124 wide, and scr_max_x becomes 124 * map_cel_size.
        app.map_size_x += (short)(ofX*2);
        app.map_size_y += (short)(ofY*2);
        app.scr_min_x = app.scr_min_y = 0;
        app.scr_max_x = app.map_size_x * app.map_cel_size;
        app.scr_max_y = app.map_size_y * app.map_cel_size;
    }
    //----------------------------------------------------------------//
    private void map_ex_ptn_tbl_get(  GameLib app             // 親クラス
                                    , int      map_num         // マップ番号
                                    ,int      pla_num
    ){
        int i,j;
        int psX = 0;
        int psY = 0;
        int trD = 0;
        sbyte pnt;
        int kcnt = 0;
        int pnt_num = 4;
        // Map 0 loads no file. It fills the whole 234x234 grid with 0 and sets 0x40 on every cell
        // whose tile is below the hit threshold.
        if(map_num == 0){
            for(j = 0;j < 234;j++){
                for(i = 0;i < 234;i++){
                    app.map_ex_data[i][j] = 0;
                    // The tile is masked with 0xff, so values stored negative compare as 128-255.
                    // Unlike the check in map_ptn_tbl_get, 0x40 marks tiles below the threshold.
                    if((app.map_data[i][j] & 0xff) < map_hit_tbl[map_png_tbl[map_num][0]][pla_num]){
                        app.map_ex_data[i][j] |= 0x40;
                    }
                }
            }
            return;
        }
        // Same retry scheme as map_ptn_tbl_get, with the same 4-byte width/height header, for the
        // "mbin1_" file.
        while(trD == 0 && kcnt < 100){
            string strF = string.Format("mbin1_{0:D3}",map_ptn_chg_tbl[map_idx_get(app,map_num,pla_num)][0]);
            
            trD = dataset_read_name(  app
                                    , strF
                                    , map_ptn_chg_tbl[map_idx_get(app,map_num,pla_num)][1]
                                    , app.any_buff                       // バッファー
                                    , 0                                  // とりあえず使わない方にロード
            );
            if(trD > 0){
                psX = (short)((app.any_buff[0] & 0xff) + ((app.any_buff[1] & 0xff) << 8) );
                psY = (short)((app.any_buff[2] & 0xff) + ((app.any_buff[3] & 0xff) << 8) );
            }
            else{
                kcnt++;
            }
        }
        if(kcnt >= 100){
            psX = psY = 0;
        }
        // This grid is written from (0,0) with no border offset, and each cell is compared with
        // map_data at the same coordinates.
        for(j = 0;j < psY;j++){
            for(i = 0;i < psX;i++){
                pnt = (sbyte)(app.any_buff[pnt_num++] & 0xff);
                // A 0xFF byte becomes -1 after the cast and is stored as 0x3f, so the 0x40 flag
                // can be ORed in without a sign bit.
                if(pnt == -1) pnt = 0x3f;
                app.map_ex_data[i][j] = pnt;
                if((app.map_data[i][j] & 0xff) < map_hit_tbl[map_png_tbl[map_num][0]][pla_num]){
                    app.map_ex_data[i][j] |= 0x40;
                }
            }
        }
    }
    private void map_emy_tbl_get( GameLib app             // 親クラス
                                , int      map_num         // マップ番号
                                ,int      pla_num
    ){
        int i,j;
        int psX = 0;
        int psY = 0;
        int ofX = 0;
        int ofY = 0;
        int trD = 0;
        int kcnt = 0;
        int mcnt;
        int vec;
        sbyte pnt;
        // map_emy_flg starts at 1 and is cleared only when the reader returns exactly 1. In that
        // case the loop breaks with psX and psY still 0, so no enemy cells are written.
        app.map_emy_flg = 1;
        mcnt = 0;
        while(trD == 0 && kcnt < 100){
            string strF = string.Format("mbin4_{0:D3}",map_emy_chg_tbl[map_idx_get(app,map_num,pla_num)][0]);
            
            trD = dataset_read_name(  app
                                    , strF
                                    , map_emy_chg_tbl[map_idx_get(app,map_num,pla_num)][1]
                                    , app.any_buff                       // バッファー
                                    , 0                                  // とりあえず使わない方にロード
            );
            if(trD == 1){
                app.map_emy_flg = 0;
                break;
            }
            if(trD > 0){
                psX = (short)((app.any_buff[0] & 0xff) + ((app.any_buff[1] & 0xff) << 8));
                psY = (short)((app.any_buff[2] & 0xff) + ((app.any_buff[3] & 0xff) << 8));
            }
            else{
                kcnt++;
            }
        }
        if(kcnt >= 100){
            psX = psY = 0;
        }
        vec = 0;
        mcnt = 4;
        // Uses the same 12-cell offset as map_ptn_tbl_get for index 0, so enemy cells line up with
        // map_data. Cells outside the file's area are not cleared here.
        if(map_idx_get(app,map_num,pla_num) == 0){
            ofX = 12;
            ofY = 12;
        }
        for(j = ofY;j < (psY+ofY);j++){
            for(i = ofX;i < (psX+ofX);i++){
                pnt = (sbyte)(app.any_buff[mcnt++] & 0xff);
                app.map_emy_data[i][j] = pnt;
            }
        }
    }
    //--------------------------------------------------------------//
    private void map_png_set( GameLib app             // 親クラス
                             ,int      map_num        // マップ番号
    ){
        int i;
        int psR;
        string name;
        int[] def = new int[]{4,5};
        // Frees image slot 39 for every map, and slot 27 only when map_num is not 0, which matches
        // where slot 27 is reloaded below.
        Iimage_free(39);
        if(map_num != 0) Iimage_free(27);
        // 特殊マップに該当するかチェック
        psR = map_num;
        // Map numbers 7 and 8 reuse the tables of maps 4 and 5 through def. psR keeps the original
        // number so that the image file name can still tell them apart.
        if(map_num >= 7)    map_num = def[map_num-7];
        for(i = 0;i < 2;i++){
            // A first value of -1 in atrTbl marks a missing pair, and both atrWlk entries are set
            // to -1.
            if((int)atrTbl[map_num][i][0] != -1){
                app.atrWlk[i][0] = atrTbl[map_num][i][0];
                app.atrWlk[i][1] = atrTbl[map_num][i][1];
            }
            else{
                app.atrWlk[i][0] = app.atrWlk[i][1] = -1;
            }
        }
        app.trwWlk[0] = app.trwWlk[1] = -1;
        if(map_num > 0){
            // trwTbl has no row for map 0, so map n reads row n-1. Map 0 keeps -1 in both entries.
            app.trwWlk[0] = trwTbl[map_num-1][0];
            app.trwWlk[1] = trwTbl[map_num-1][1];
        }
        // Loads from "map1" when the original number was 7 or more, and from "map0" otherwise.
        i = (psR >= 7) ? 1 : 0;
        name = string.Format("map{0}",i);
        if(map_num == 0){
        }
        else{
            image_ptn_set_name_png(app, name, 27, map_ex_ptn,  654, 7+map_num-1, 128);
        }
        image_ptn_set_name_png(app, name, 39, null, -1, 0+map_num, 128);
    }
    //***************************************************************//
    void draw_kage_delete( gameSystem.GameLib app
                          ,int x,int y                              // 影を消す場所
                          ,int c_sizY                               // スプライトの大きさ
                          ,int idx                                  // 影の大きさキャラクターの違い
    ){
        int i,j;
        // These defaults are replaced in both branches below.
        int psA = KEY_DIR_ANA_ALL;
        int psB = KEY_DIR_7;
        int trR = 0;
        int psY;
        int lp = 100;
        if(idx >= 0){
            // lp is a percentage scale. Every size and offset below is multiplied by lp/100.
            lp = emy_draw_rate_get( app, idx );
            psA = app.btl_chr_width[idx];
            // The shadow's height is one eighth of its width, but never less than KEY_DIR_7.
            psB = psA >> 3;
            if(psB < KEY_DIR_7) psB = KEY_DIR_7;
            // For monsters whose type value is 4 or 6, the shadow is narrower and its height is
            // width/6. For two values of scr_hensu[519], the shadow also shifts left by KEY_DIR_7
            // through trR.
            if(app.monster_dat_tbl[idx-btl_ply_max][1] == 4
              || app.monster_dat_tbl[idx-btl_ply_max][1] == 6){
                psA -= KEY_DIR_7;
                psB = psA / 6;
                if(app.scr_hensu[519] == 95
                  || app.scr_hensu[519] == 89
                ) trR -= KEY_DIR_7;
            }
        }
        else{
            psA = (app.all_ptn[1470] & 0xffff);
            psB = psA >> 3;
            if(psB < KEY_DIR_7) psB = KEY_DIR_7;
        }
        i = psB;
        // 死亡してスプライトを小さくして消していくために
        app.draw_chr_line = y + c_sizY;   // スプライトの最下行
        // The cut line rises by one fifth of the sprite per step as btldeathTime falls from 5. For
        // example, y=50, c_sizY=100 and btldeathTime=3 give 150 - 20*2 = 110.
        app.draw_chr_line -= (c_sizY/5)*(5-app.btldeathTime);
        if(app.btldeathTime <= 0){   // 消す必要がない場合
            app.draw_chr_line = 0;
        }
        if((y + c_sizY) > app.draw_chr_line){
            // i only decides the early return. In the example above, i = psB - (100 - 60) = psB -
            // 40, so a shadow 40 or fewer pixels tall is skipped. With the line at 0, the
            // subtraction is c_sizY + y, which normally ends the method.
            i -= (c_sizY - (app.draw_chr_line - y));
            if(i <= 0){       // すでに影が描かれない
                return;
            }
        }
        j = psA;
        psY = psB;
        if(x < 0){     // 左に飛び出す場合
            j += x;    // 影の横幅を飛び出た分、マイナス
            x = 0;     // 左座標０（飛び出した分、はみ出して影を消にいる）
        }
        if(y < 0){   // 上に飛び出す場合
            psY += y;  // 影の高さを飛び出た分、マイナス
            y = 0;     // 上座標０（飛び出した分、はみ出して影を消しにいる）
        }
        if(idx >= 0){
            // Centres the shadow horizontally on the sprite and places it so that it straddles the
            // sprite's scaled bottom edge.
            x += (app.btl_chr_width[idx] >> 1) - (psA >> 1) + trR;
            y += (((app.btl_chr_height[idx] * lp) / 100) - ((psB >> 1) * lp / 100));
        }
        else{
            x += ((app.all_ptn[1470] & 0xffff) >> 1) - (psA >> 1) + trR;
            y += (((app.all_ptn[1471] & 0xffff) * lp) / 100) - ((psB >> 1) * lp / 100);
        }
        __setColor(app,0);
        // Passing the width and height again as the arc sizes makes the filled shape an ellipse.
        // It is filled with colour 0 so that it covers the shadow.
        fillRoundRect( x, y
                      ,psA * lp / 100
                      ,psB * lp / 100
                      ,psA * lp / 100
                      ,psB * lp / 100
        );
    }
    //-------------------------------------------------------------------//
    void draw_kazu( gameSystem.GameLib app, int data, int zketa, int psX, int psY ){
        draw_kazu_img( app, data, zketa, psX, psY, 0, 1 );
    }
    /// <summary>
    /// Draws from the lowest digit leftwards, 10 px per digit, ending with psX at the slot just
    /// left of the number.
    /// </summary>
    void draw_kazu_img( gameSystem.GameLib app, int data, int zketa, int psX, int psY, int col, int img_no ){
        int psA,psB;
        int trR = 7;
        int i = 0;
        int cnt = 11 + col * 14;
        int[] def = new int[]{0,16,32,48,64,120,130,140};
        if(data < 0){
            i = 1;
            data *= -1;
        }
        do{
            psA = data % 10;
            data /= 10;
            psB = (def[col] + psA) * 4;
            // Each pattern takes four consecutive all_ptn entries at pattern*4, and these are
            // passed as the source rectangle of the digit sprite.
            SprReqSub(all_img[app.all_idx[def[col]+psA]],psX ,psY
                     ,app.all_ptn[psB  ]
                     ,app.all_ptn[psB+1]
                     ,app.all_ptn[psB+2]
                     ,app.all_ptn[psB+3],0,0,92,92,0,-1,0,100,100);
            psX -= 10;
            if(zketa != 0) zketa--;
        }while(data != 0 || zketa != 0);
        // For a negative value, the minus pattern 11 + col*14 is drawn in the slot left of the
        // highest digit.
        if(i != 0 && cnt >= 0){
            draw_ptn_img( app, cnt, psX, psY, trR );
        }
    }
    //*--------------------------------------------*
    void draw_kazu_long( gameSystem.GameLib app, long data, int zketa, int psX, int psY ){
        draw_kazu_img_long( app, data, zketa, psX, psY, 0, 1 );
    }
    /// <summary>
    /// Works like draw_kazu_img for long values, drawing each digit with draw_ptn instead of
    /// building the sprite request directly.
    /// </summary>
    void draw_kazu_img_long( gameSystem.GameLib app, long data, int zketa, int psX, int psY, int col, int img_no ){
        int psA;
        int trR = 7;
        int i = 0;
        int[] def = new int[]{0,16,32,48,64,120,130,140};
        int cnt = 11 + col * 14;
        if(data < 0){
            i = 1;
            data *= -1;
        }
        do{
            psA = (int)(data % 10);
            data /= 10;
            draw_ptn( app, def[col]+psA, psX, psY );
            psX -= 10;
            if(zketa != 0) zketa--;
        }while(data != 0 || zketa != 0);
        if(i != 0 && cnt >= 0){
            draw_ptn_img( app, cnt, psX, psY, trR );
        }
    }
    //--------------------------------------------*
    void draw_btl_kazu_img( gameSystem.GameLib app, int data, int zketa, int psX, int psY, int col, int img_no ){
        int psA;
        int trR = 7;
        int i = 0;
        int cnt = 11 + col * 10;
        int[] def = new int[]{80,90,100,110};
        if(data < 0){
            i = 1;
            data *= -1;
        }
        // Shifts the start right by half of (kazu_keta_get result - 1) * 11. A result of 3 adds
        // 11, placing the digits at psX+11, psX and psX-11 around the given x.
        psX +=  (11 * (kazu_keta_get( app, data ) - 1)) >> 1;
        do{
            psA = data % 10;
            data /= 10;
            draw_ptn( app, def[col]+psA, psX, psY );
            psX -= 11;
            if(zketa != 0) zketa--;
        }while(data != 0 || zketa != 0);
        if(i != 0 && cnt >= 0){
            draw_ptn_img( app, cnt, psX, psY, trR );
        }
    }
    //------------------------------------------------//
    long slong_get( gameSystem.GameLib app, short[] sdat, int idx ){
        long bd;
        long[] wk = new long[3];
        wk[0] = (long)sdat[idx];
        wk[1] = (long)sdat[idx+1];
        wk[2] = (long)sdat[idx+2];
        // Stores a 48-bit value in three shorts, low word first; the low and middle words are masked
        // because the sign extends, and the top word keeps its sign, so the result is signed 48-bit.
        bd = (wk[0] & 0xffffL) + ((wk[1] & 0xffffL) << 16) + (wk[2] << 32);
        return bd;
    }
    void slong_set( gameSystem.GameLib app, short[] sdat, int idx, long dat ){
        // Writes the low, middle and high 16-bit words. Bits above 48 are lost, so a read back
        // returns the value reduced to signed 48 bits.
        sdat[idx]   = (short)(dat &       0xffffL);
        sdat[idx+1] = (short)(dat >> 16 & 0xffffL);
        sdat[idx+2] = (short)(dat >> 32 & 0xffffL);
    }
    void slong_add( gameSystem.GameLib app, short[] sdat, int idx, int add ){
        long bd;
        long[] wk = new long[3];
        wk[0] = (long)sdat[idx];
        wk[1] = (long)sdat[idx+1];
        wk[2] = (long)sdat[idx+2];
        // Decodes the same way as slong_get, adds, then re-encodes. For example, words (0xFFFF, 0,
        // 0) hold 65535, and adding 1 gives (0, 1, 0).
        bd = (wk[0] & 0xffffL) + ((wk[1] & 0xffffL) << 16) + (wk[2] << 32);
        bd += (long)add;
        sdat[idx]   = (short)(bd &       0xffffL);
        sdat[idx+1] = (short)(bd >> 16 & 0xffffL);
        sdat[idx+2] = (short)(bd >> 32 & 0xffffL);
    }
    void effect_data_set( gameSystem.GameLib app,     // 親クラス
                          int      mode                // mode
    ){
        int cnt = 0;
        int[] set_tbl = new int[]{
             40                     // まほう
        };
        // set_tbl has one entry, so mode 0 is the only valid mode and reads "set" resource 40 into
        // any_buff, up to 1 MB.
        cnt = res_data_read_dl( app,
                               "set",
                               set_tbl[mode],
                               app.any_buff,     // バッファー
                               1024*1024,           // バイト数（長さ１メガバイト）
                               0,                   // オフセット
                               1                    // とりあえず使わない方にロード
        );
        // The effect buffer is reset before the new data is parsed from offset 0 of any_buff.
        efe_buff_reset();
        readb_efe_data(app.any_buff,0, 0);
    }
    //------------------------------------------------//
    void map_bgm_req_set( gameSystem.GameLib app ){
        // A negative scr_hensu[88] means no pending request, so the BGM is chosen from the current
        // state.
        if(app.scr_hensu[88] < 0){
            if(app.scr_flg[100] != 0){
                bgm_req(  app, 1 );
            }
            else{
                int psX;
                psX = req_snd_no_tbl[app.scr_hensu[267]];
                // Tune 1 replaces the table entry for two cases: scr_hensu[267] equal to 4 with
                // scr_hensu[23] in 5-20, and scr_hensu[267] equal to 2 with scr_hensu[21] in
                // 140-150.
                if((app.scr_hensu[267] == 4 && app.scr_hensu[23] >= 5 && app.scr_hensu[23] <= 20)
                 ||(app.scr_hensu[267] == 2 && app.scr_hensu[21] >= 140 && app.scr_hensu[21] <= 150)
                ) psX = 1;
                bgm_req(  app, psX );
            }
        }
        else{
            // A pending value of 99 stops the BGM, and any other value is played as a tune number.
            // Resetting it to -1 makes each request run only once.
            if(app.scr_hensu[88] == 99){
                bgm_stop (app);
            }
            else{
                bgm_req( app, app.scr_hensu[88] );
            }
            app.scr_hensu[88] = -1;
        }
    }
    //---------------------------------------------------//
    void rireki_draw( gameSystem.GameLib app ){
        int f;
        // The 852-wide background is offset by half the difference from game_disp_width. Other
        // items add (game_disp_width-640)/2 to centre a 640-wide layout, which gives 106 when the
        // width is 852.
        _drawImageNum(app, 36, -((852-game_disp_width)/2), 0);
        window_draw( app, ((game_disp_width - 640)/2)+159, 0, 322, 45, 128 );
        __setColor(app, 0xffffff);
        setHutiColor(app, 0 );
        if(japan){
            drawString_sub( app, "会話履歴", ((game_disp_width - 640)/2)+171, 10, 4);
        }
        else{
            drawString_sub( app, "History", ((game_disp_width - 640)/2)+171, 10, 4);
        }
        // Lists the kept messages 32 px apart from y=53. A line with a speaker index is drawn in
        // yellow, and other lines in white.
        for(f = 0;f < app.scr_keep_msg_idx;f++){
            __setColor(app, 0xffffff);
            if(app.scr_keep_name_idx[f] != -1){
                __setColor(app,0xffff00);
            }
            _drawString(app.scr_keep_msg[f], ((game_disp_width - 640)/2)+105, 53 + (f*32));
        }
        draw_now_time(  app, ((game_disp_width - 640)/2)+313, 14 );
        app.sftKeyChg = 0;
        app.sftKeyChg2 = 3;   // ヒストリー用スクリーン変更
        // Button bit 0x200 closes the history. It plays sound 17, clears cptDrw bit 0x200000, and
        // chooses soft-key modes by lock state and flags.
        if((app.joyTrg & 0x200) != 0){
            snd_req_sub(app,17,1);
            app.cptDrw &= ~0x200000;
            if(Scr_lock_chk(app)){
                app.sftKeyChg2 = 38;
                if(app.scr_hensu[667] != 0
                   && app.scr_flg[55] == 0
                   && app.scr_msg_shop_msg_flg == 0 ){
                    if(app.scr_flg[112] != 0){
                        app.sftKeyChg = 0;
                    }
                    else if(app.scr_flg[110] != 0){
                        app.sftKeyChg = 16;
                    }
                    else{
                        app.sftKeyChg = 50;
                    }
                }
            }
            app.key_spr_not_draw = app.key_pad_not_draw = 0;
        }
        cock_waku_draw( app, 0 );
    }
    //----------------------------------------------//
    void draw_now_time( GameLib app, int x, int y ){
        int h,m;
        long s;
        // Converts game time in milliseconds to h, m and s. For example, 3,725,000 ms is 3725 s,
        // which gives 1 h, then 125 s left, so 2 min and 5 s.
        s = now_get_game_time( app );
        s /= 1000;
        h = (int)(s/(60*60));
        s %= (60*60);
        m = (int)(s/60);
        s %= 60;
        draw_ptn( app, 152, x, y );
        // Hours are drawn with at least one digit. Minutes and seconds are zero-padded to two
        // digits, with pattern 13 drawn as a separator to the right of the hours and of the
        // seconds.
        draw_kazu( app, h, 1, x + 112-(KEY_DIR_23), y  );
        draw_ptn( app, 13, x + 112-KEY_DIR_11, y );
        draw_kazu( app, m, 2, x + 112, y );
        draw_kazu( app, (int)s, 2, x + 112+KEY_DIR_23, y    );
        draw_ptn( app, 13, x + 112+KEY_DIR_MOVE, y );
    }
    //--------------------------------------------------//
    void new_game_set(GameLib app){
        snd_stop(app,0);
        image_delete(app,1);
        app.sync_time = KEY_DIR_ALL;
        __setColor(app,0);
        _fillRect( 0, 0, game_disp_width,game_disp_height );
        // game_data_init runs before scr_hensu[229] and scr_hensu[269] are read below, so those
        // reads see the freshly initialised values.
        game_data_init( app );
        app.map_name_idx = app.scr_hensu[229];
        app.map_name_cancel = 0;
        app.battle_flg = false;
        app.jskl_set_flg = false;
        app.gamPha = 11;
        app.genCnt = app.genFlg = 0;
        app.pro_fill_ht = (short)(game_disp_height /2);
        app.proPha = 1;
        app.image_ptn[1] = (sbyte)(28 + app.scr_hensu[269]);
        app.startGameTime = currentTimeMillis();
        app.suspendTime = 0;
        app.scr_flg[111] = 0;
        // Empties all 13 history slots and resets the count, so rireki_draw starts with an empty
        // list.
        for(int i = 0;i < 13;i++){
            app.scr_keep_msg[i] = "";
            app.scr_keep_name_idx[i] = -1;
        }
        app.scr_keep_msg_idx = 0;
        app.scr_flg[KEY_DIR_22] = -1;
    }
    //-------------------------------------------//
    void gchr_init(GameLib app){
        app.ply_atr_now_eve = -1;
        app.quick_save_flg = 0;
        app.movKey = app.magTrg = 0;
        app.scr_flg[KEY_DIR_2] = 0;
        app.iniMesFlg = 0;
        app.selSys = app.selMnu = 0;
        app.cptDrw = 0;
        app.mnuFlg = 0;
        int i,j;
        // Clears 105 slots in each reaction-flag array.
        for(i = 0;i < 105;i++){     // 敵の反応フラグ
            app.gchr_flg[i] = 0;
           app.gchr_flg2[i] = 0;
        }
        for(i = 0;i < 4;i++){       // 扉で持つアイテムデータ
            app.map_item_max_keep_tbl[i][0] = 0;
            app.map_item_max_keep_tbl[i][1] = 0;
        }
        for(i = 0;i < 32;i++){
            app.tbox_map_idx_tbl[i] = 0;
        }
        app.pshChr = -1;
        app.player_walk_end_flg = 0;
        app.eveChrCnt = 0;
        app.tboxIdx = -1;   // 宝箱木箱
        app.mov_vec = app.mov_joy_old = 0;
        move_chr_init( app );
        for(i = 0;i < 100;i++) app.worp_flg[i] = 0;
        app.worp_chr_idx = -1;
        app.worp_snd_flg = 0;
        // Both indexes start at 105, one past the 105 flag slots cleared above.
        app.mst_chr_idx = app.obj_chr_idx = 105;    // マスター、オブジェクト（扉）
        for(i = 0;i < 4;i++){
            // -1 in both entries marks an empty slot, and eat_keep_max is reset to 0 with them.
            app.eat_keep_data[i][0] = app.eat_keep_data[i][1] = -1;
        }
        app.eat_keep_max = 0;
    }
}
