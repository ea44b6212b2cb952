public partial class gameSystem
{

/// <summary>
/// Draws frame idx of line pattern read_no at offset X,Y. Each line's start point is fixed, and its
/// end grows toward the stored end point as li_koma_cnt rises, through line_lenght_get. Segments
/// are stored in li_chk_buff slot chk, which is then submitted with colour rgb. The image state
/// fields are reset afterwards.
/// </summary>
void Play_Ptn_Li(int read_no, int rgb, int X, int Y, int line_num, int koma, int li_koma_cnt, int idx)
{
int i;
int count=0;
int[] pos = new int[4];
int[] pos2 = new int[4];
int chk_idx=0;
int chk;
int x,y,y2;
// chk may be -1. In that case no segment is stored, but request_li_all_data and
// request_chk_data_set still receive -1.
chk=lichk_buff_idx_get();
i=efe_buff_data_efe_file_no[(int)(now_buff_no)]&65535;
// count totals the lines of frames 0 to idx-1, so frame idx starts at count*4 in the flat
// coordinate array. For example, frames of 3 and 5 lines with idx 2 give count 8, so reading
// starts at index 32.
if(idx!=0){
  for(x=0;x<idx;x++){
    count+=line_cnt_keep[i][read_no][x];
  }
}

if((non_draw_flg==false)){
// When the low byte of the blink flag is nonzero, lines are drawn only on even all_efe_time ticks,
// so they show every other tick.
if((((tenmetu_draw_flg&255))==0) || (((all_efe_time[(int)(now_buff_no)]%2)==0))){
for(y=0;y<line_num;y++){
// Each stored coordinate is doubled and then clamped. For example, 250 becomes 500 and is clamped
// to game_disp_width, while -3 becomes -6 and is clamped to 0.
pos2[0]=line_lenght_chk(ply_lip_data[i][read_no][((y)<<2)+((count)<<2)]*2);
pos2[1]=line_lenght_chk(ply_lip_data[i][read_no][((y)<<2)+1+((count)<<2)]*2);
pos2[2]=line_lenght_chk(ply_lip_data[i][read_no][((y)<<2)+2+((count)<<2)]*2);
pos2[3]=line_lenght_chk(ply_lip_data[i][read_no][((y)<<2)+3+((count)<<2)]*2);
x=line_lenght_get(pos2[0],pos2[2],X,koma,li_koma_cnt);
y2=line_lenght_get(pos2[1],pos2[3],Y,koma,li_koma_cnt);
// These branches set the sign of each extent so it points from the start toward the end: negative
// when the end lies left of or above the start, positive otherwise. The division result's own sign
// does not matter.
if(pos2[0]>pos2[2]){
if(x>0){
      x*=-1;
    }
}
else{
    if(x<0){
      x*=-1;
    }
}
if(pos2[1]>pos2[3]){
if(y2>0){
      y2*=-1;
    }
}
else{
    if(y2<0){
      y2*=-1;
    }
}
// pos[0..1] is the start point moved by X,Y. pos[2..3] is that start plus the extent grown so far.
pos[0]=pos2[0]+X;
pos[1]=pos2[1]+Y;
pos[2]=pos2[0]+X+x;
pos[3]=pos2[1]+Y+y2;
if(chk!=-1){
// chk_idx advances per line, so the lines fill consecutive entries of the slot, and draw_counter
// grows by 2 per line.
li_chk_buff[chk][chk_idx]=request_li_data(pos[0],pos[1],pos[2],pos[3]);
 chk_idx++;
 draw_counter+=2;
}
 }
}
 
// The submit calls run whenever non_draw_flg is false, even on a tick where blinking skipped the
// line loop.
request_li_all_data(chk,rgb);
request_chk_data_set(chk,2);
 }


// The image state is reset here so the next command starts from defaults: no rotation, scale 100,
// move and rotation scales of 4096.
img_kaiten_ang=0;
 img_alpha_level=0;
 img_hanten_mode=0;
 img_scale_level=100;
 efe_mov_ani_scale=4096;
 efe_rol_ani_scale=4096;
 oku_flg=0;
 non_draw_flg=false;
 }

/// <summary>
/// Values at or below 0 become 0, and values at or above 480 become game_disp_width; anything
/// between is returned unchanged.
/// </summary>
int line_lenght_chk(int line_pos)
{
if(line_pos<=0){
 line_pos=0;
}
else if(line_pos>=480){
 line_pos=game_disp_width;
}
return line_pos;
}

/// <summary>
/// Moves a line endpoint from its start toward its end over line_koma frames. It divides first and
/// then multiplies, so each per-frame step is truncated toward zero. For example, 100 and 30 with
/// line_koma 4 and line_now_koma 1 give (70/4)*2 = 34. Equal positions return 0. line_koma must be
/// nonzero when the positions differ, or the integer division throws.
/// </summary>
int line_lenght_get(int line_pos,int line_pos2,int line_xy,int line_koma,int line_now_koma)
{
int pos=0;
if(line_pos!=line_pos2){
 pos=((line_pos-line_pos2)/line_koma)*(line_now_koma+1);
}
return pos;
}

/// <summary>
/// Interprets the command list of effect ply_efe_no, one command per slot starting at efe_idx. Each
/// slot's progress is kept in efe_ani_idx (step) and efe_ani_cnt (frames into that step) for the
/// current buffer. The high byte of an entry picks the action, and the low byte is its pattern
/// number or operand. Returns -1 or -2 at the end commands and 0 when a wait stops the pass. With
/// end_cnt above 0, it returns the next index after that many commands.
/// </summary>
int EfeDataSet(short ply_efe_no,short efe_idx,int x,int y,int end_cnt,int mod)
{
int i=0;
int ang_pls=0;
int rol_han=0;
int rol_kaku=0;
int rol_ang=0;
int a=0;
int a2=0;
int b=0;
int kx,ky;
int clear_flg=0;
short temp;
short temp2;
short src=0;
int count=0;
int si_count=0;
short kaiten_lv=0;
short mo_scale_lv=4096;
short rl_scale_lv=4096;
int flg;
sbyte tmet_flg=0;
sbyte mod_b=0;
int[] tempp = new int[2];
kx=x;
ky=y;
img_chg_flg=0;
while(true){
// A step of 255 marks a finished slot; it is skipped but still counts toward end_cnt.
if(((efe_ani_idx[(int)(now_buff_no)][efe_idx]&255))==255){
  keep_efe_idx=efe_idx;
  efe_idx++;
  if(end_cnt>0){
    end_cnt--;
    if(end_cnt==0){
      return efe_idx;
    }
  }
  continue;
}




temp=ply_efe_data[(int)(efe_buff_data_efe_file_no[(int)(now_buff_no)])][(int)(ply_efe_no)][efe_idx];
// The rotation loop sets roll_bun_data_flg for every copy but the last. It is cleared here when
// the following entry's high byte is one of these five values.
if(roll_bun_data_flg==true){
temp2=ply_efe_data[(int)(efe_buff_data_efe_file_no[(int)(now_buff_no)])][(int)(ply_efe_no)][efe_idx+1];
if(((temp2&65280)==32768) || ((temp2&65280)==0)
 || ((temp2&65280)==3328) || ((temp2&65280)==2560)
 || ((temp2&65280)==2304)){
roll_bun_data_flg=false;
}
}

// Both end commands record the current index as the buffer's end index. play_effect treats -2 as a
// restart of the whole effect.
if(((temp&65280)==65280)){
efe_buff_data_efe_ani_end_idx[(int)(now_buff_no)]=(sbyte)efe_idx;
return -1;
}

if(((temp&65280)==49152)){
efe_buff_data_efe_ani_end_idx[(int)(now_buff_no)]=(sbyte)efe_idx;
return -2;
}

// The rotation command loads pattern i through RollDataSet at the slot's current step. It then
// computes the orbit radius rol_han and base angle rol_kaku, and draws the next command once per
// copy around an orbit centre.
if(((temp&65280)==(int)(SYS_KEY_BUTTON_OFF))){
i=(int)(temp&255);
RollDataSet(i,efe_ani_idx[(int)(now_buff_no)][efe_idx]);
now_sstd=(sbyte)efe_mov_ani_sstd;
// Copies are spaced evenly around the circle, with integer division. For example, 4 copies are 90
// degrees apart and 7 copies are 51 degrees apart.
ang_pls=360/(int)(ply_rol_bun);
rol_han=(int)(efe_rol_ani_FHan);
if((((int)(efe_rol_ani_UpHStart))<=(int)((int)(efe_ani_cnt[(int)(now_buff_no)][efe_idx])))){
// With frame count n and start frame s, the radius is FHan + UpHan*(n-s) + UpKHan*(0+1+...+(n-s)).
// For example, 10, 2, 1 with n=5 and s=2 give 10+6+6 = 22. A negative result is clamped to 0.
rol_han+=(int)(efe_rol_ani_UpHan)*((int)((int)(efe_ani_cnt[(int)(now_buff_no)][efe_idx]))-(int)((int)(efe_rol_ani_UpHStart)));
for(b=0;b<=((int)((int)(efe_ani_cnt[(int)(now_buff_no)][efe_idx]))-(int)((int)(efe_rol_ani_UpHStart)));b++){
rol_han+=(int)(efe_rol_ani_UpKHan)*((int)(b));
 }
if(rol_han<0){
  rol_han=0;
}
}
rol_kaku=(int)(efe_rol_ani_FKaku);
if((((int)(efe_rol_ani_UpKStart))<=(int)((int)(efe_ani_cnt[(int)(now_buff_no)][efe_idx])))){
rol_kaku+=(int)(efe_rol_ani_UpKaku)*((int)((int)(efe_ani_cnt[(int)(now_buff_no)][efe_idx]))-(int)((int)(efe_rol_ani_UpKStart)));
for(b=0;b<=((int)((int)(efe_ani_cnt[(int)(now_buff_no)][efe_idx]))-(int)((int)(efe_rol_ani_UpKStart)));b++){
rol_kaku+=(int)(efe_rol_ani_UpKKaku)*((int)(b));
 }
}
// The base angle plus linear growth is negated, then accelerated growth is added. The result is
// wrapped into 0 to 359.
img_kaiten_ang=(short)((efe_rol_kaiten_ang+efe_rol_kaiten_Up*efe_ani_cnt[(int)(now_buff_no)][efe_idx])*-1);
for(b=0;b<=efe_ani_cnt[(int)(now_buff_no)][efe_idx];b++){
img_kaiten_ang+=(short)(efe_rol_kaiten_KUp*b);
 }
while(img_kaiten_ang>=360){
 img_kaiten_ang-=360;
}
while(img_kaiten_ang<0){
 img_kaiten_ang+=360;
}
efe_ani_cnt[(int)(now_buff_no)][efe_idx]++;
 if(((int)((int)(efe_ani_cnt[(int)(now_buff_no)][efe_idx]))>=(int)((int)(efe_rol_ani_koma)))){
  efe_ani_idx[(int)(now_buff_no)][efe_idx]++;
  efe_ani_cnt[(int)(now_buff_no)][efe_idx]=0;
  if((((int)(ply_rol_len))<=(int)((int)(efe_ani_idx[(int)(now_buff_no)][efe_idx]))))
    {
    efe_ani_idx[(int)(now_buff_no)][efe_idx]=unchecked((sbyte)255);
  }

 }
efe_rol_ani_Fx+=(short)(kx);
efe_rol_ani_Fy+=(short)(ky);
// When the previous slot is a move command, the centre becomes x,y. Earlier in this pass the move
// branch left x,y at the moved position.
if(efe_idx>0){
if(((ply_efe_data[(int)(efe_buff_data_efe_file_no[(int)(now_buff_no)])][(int)(ply_efe_no)][(int)(keep_efe_idx)]&65280)==(int)(SYS_KEY_BUTTON_ON)) || ((ply_efe_data[(int)(efe_buff_data_efe_file_no[(int)(now_buff_no)])][(int)(ply_efe_no)][(int)(keep_efe_idx)]&65280)==1536) || ((ply_efe_data[(int)(efe_buff_data_efe_file_no[(int)(now_buff_no)])][(int)(ply_efe_no)][(int)(keep_efe_idx)]&65280)==4608)){
efe_rol_ani_Fx=(short)(x);
efe_rol_ani_Fy=(short)(y);
}
}
keep_efe_idx=efe_idx;
efe_idx++;
// Bit 128 of mod asks for the draw mode to come from the parity of efe_rol_ani_sstd.
if(((mod)&128)>0){
if((efe_rol_ani_sstd%2)==0)
{
mod=0;
}
else
{
mod=1;
}
}

// The draw state is saved because each recursive call below may change it, and it is restored
// after every copy.
a=(int)(img_alpha_level);
a2=(int)(img_hanten_mode);
src=(short)(img_scale_level);
mo_scale_lv=(short)(efe_mov_ani_scale);
rl_scale_lv=(short)(efe_rol_ani_scale);
tmet_flg=(sbyte)(tenmetu_draw_flg);
mod_b=(sbyte)(oku_flg);
kaiten_lv=(short)(img_kaiten_ang);
// Each copy places the next command at its own angle via spr_turn and runs it through a recursive
// call with end_cnt 1. While roll_bun_data_flg is true, the drawing branches leave efe_idx
// unchanged, so each copy redraws the same command; only the last copy advances past it.
for(b=0;b<(int)(ply_rol_bun);b++){
rol_ang=rol_kaku+(ang_pls*b);
 while(rol_ang>=360){
  rol_ang-=360;
}
while(rol_ang<0){
  rol_ang+=360;
}
spr_turn(rol_han,rol_ang);
x=spr_turn_x+efe_rol_ani_Fx;
y=spr_turn_y+efe_rol_ani_Fy;
roll_bun_data_flg=false;
// A finished following slot is stepped over, and the loop goes on to the next copy.
if(((efe_ani_idx[(int)(now_buff_no)][efe_idx]&255))==255){
  keep_efe_idx=efe_idx;
  efe_idx++;
continue;
}
if((b!=(int)(ply_rol_bun)-1)){
roll_bun_data_flg=true;
}
efe_idx=(short)EfeDataSet(ply_efe_no,efe_idx,x,y,1,mod);
img_alpha_level=(sbyte)a;
img_hanten_mode=(sbyte)a2;
img_scale_level=(short)src;
efe_mov_ani_scale=mo_scale_lv;
efe_rol_ani_scale=rl_scale_lv;
tenmetu_draw_flg=tmet_flg;
oku_flg=mod_b;
img_kaiten_ang=kaiten_lv;
 }
// After all copies, the position, draw mode, image state and kept image number return to defaults
// for the commands that follow.
mod=-1;
x=kx;
y=ky;
oku_flg=0;
tenmetu_draw_flg=0;
img_kaiten_ang=0;
 img_alpha_level=0;
 img_hanten_mode=0;
 img_scale_level=100;
 efe_mov_ani_scale=4096;
 efe_rol_ani_scale=4096;
 a=0;
 a2=0;
 src=100;
 mo_scale_lv=(short)(efe_mov_ani_scale);
 rl_scale_lv=(short)(efe_rol_ani_scale);
 tmet_flg=0;
 mod_b=0;
 kaiten_lv=0;
keep_img_no=-1;
}
else
if(((temp&65280)==(int)(SYS_KEY_BUTTON_ON)) || ((temp&65280)==1536) || ((temp&65280)==4608)){
i=(int)(temp&255);
if(((temp&65280)==1536)){
 i+=(int)(SYS_KEY_BUTTON_ON);
}
else if(((temp&65280)==4608)){
 i+=(int)(SYS_KEY_BUTTON_OFF);
}
MoveDataSet(i,efe_ani_idx[(int)(now_buff_no)][efe_idx],ply_efe_data[(int)(efe_buff_data_efe_file_no[(int)(now_buff_no)])][(int)(ply_efe_no)][efe_idx+1],efe_idx);
efe_mov_ani_Fx+=(short)(kx);
efe_mov_ani_Fy+=(short)(ky);
efe_mov_ani_Ex+=(short)(kx);
efe_mov_ani_Ey+=(short)(ky);
// The scale is interpolated linearly from Fs to Es. For example, Fs 4096, Es 8192, koma 8 and
// count 2 give 4096 + 4096*2/8 = 5120.
efe_mov_ani_scale=(short)((int)(efe_mov_ani_Fs)+(((int)(efe_mov_ani_Es)-(int)(efe_mov_ani_Fs))*efe_ani_cnt[(int)(now_buff_no)][efe_idx]/(int)(efe_mov_ani_koma)));
now_sstd=(sbyte)efe_mov_ani_sstd;
tempp[0]=x;
tempp[1]=y;
// x,y keep the moved position, with no reset at the end of this branch, so the next command in
// this pass draws there.
set_mov_point(tempp,efe_idx);
x=tempp[0];
y=tempp[1];
if((efe_mov_ani_estd%2)==0)
{
mod=0;
}
else
{
mod=1;
}
img_kaiten_ang=(short)((efe_mov_kaiten_ang+efe_mov_kaiten_Up*efe_ani_cnt[(int)(now_buff_no)][efe_idx])*-1);
for(b=0;b<=efe_ani_cnt[(int)(now_buff_no)][efe_idx];b++){
img_kaiten_ang+=(short)(efe_mov_kaiten_KUp*b);
 }
while(img_kaiten_ang>=360){
 img_kaiten_ang-=360;
}
while(img_kaiten_ang<0){
 img_kaiten_ang+=360;
}
efe_ani_cnt[(int)(now_buff_no)][efe_idx]++;
 if(((int)((int)(efe_ani_cnt[(int)(now_buff_no)][efe_idx]))>=(int)((int)(efe_mov_ani_koma)))){
  efe_ani_idx[(int)(now_buff_no)][efe_idx]++;
  efe_ani_cnt[(int)(now_buff_no)][efe_idx]=0;
  if((((int)(ply_mov_len))<=(int)((int)(efe_ani_idx[(int)(now_buff_no)][efe_idx]))))
    {
    efe_ani_idx[(int)(now_buff_no)][efe_idx]=unchecked((sbyte)255);
  }

 }
keep_efe_idx=efe_idx;
efe_idx++;
}
else
if(((temp&65280)==0) || ((temp&65280)==32768)){
i=(int)(temp&255);
img_chg_flg=0;
if(((ply_img_data[(int)(efe_buff_data_efe_file_no[(int)(now_buff_no)])][i][efe_ani_idx[(int)(now_buff_no)][efe_idx]*2]&65280)==32768))
{
a=(int)(ply_img_data[(int)(efe_buff_data_efe_file_no[(int)(now_buff_no)])][i][efe_ani_idx[(int)(now_buff_no)][efe_idx]*2]&255);
a2=(int)(ply_img_data[(int)(efe_buff_data_efe_file_no[(int)(now_buff_no)])][i][(efe_ani_idx[(int)(now_buff_no)][efe_idx]*2)+1]);
efe_ani_idx[(int)(now_buff_no)][efe_idx]++;
// During rotation copies, the changed image is kept so the later copies reuse it until keep_img_no
// is reset.
if(roll_bun_data_flg){
keep_img_no=(short)(a2);
}
img_chg_flg=1;
}
else
{
a=(int)(ply_cut_no[(int)(efe_buff_data_efe_file_no[(int)(now_buff_no)])][i]);
a2=(int)(ply_img_no[(int)(efe_buff_data_efe_file_no[(int)(now_buff_no)])][i]);
}
if(keep_img_no!=-1){
a2=keep_img_no;
}
Play_Image_Ptn((short)(a2),(short)(a),ply_img_data[(int)(efe_buff_data_efe_file_no[(int)(now_buff_no)])][i][efe_ani_idx[(int)(now_buff_no)][efe_idx]*2],x,y,mod);
mod=-1;
// Frame durations sit at step*2+1, and counters advance only on the last copy. Past the pattern
// size, this slot and the previous one finish. A next step with high byte 49152 loops back to step
// 0.
if(roll_bun_data_flg==false){
 efe_ani_cnt[(int)(now_buff_no)][efe_idx]++;
 if((efe_ani_cnt[(int)(now_buff_no)][efe_idx]>=ply_img_data[(int)(efe_buff_data_efe_file_no[(int)(now_buff_no)])][i][(efe_ani_idx[(int)(now_buff_no)][efe_idx]*2)+1]))
 {
  efe_ani_cnt[(int)(now_buff_no)][efe_idx]=0;
  efe_ani_idx[(int)(now_buff_no)][efe_idx]++;
  if(ply_img_size[(int)(efe_buff_data_efe_file_no[(int)(now_buff_no)])][i]<=efe_ani_idx[(int)(now_buff_no)][efe_idx])
    {
    efe_ani_idx[(int)(now_buff_no)][efe_idx]=unchecked((sbyte)255);
    efe_ani_idx[(int)(now_buff_no)][keep_efe_idx]=unchecked((sbyte)255);
  }

  else if(((ply_img_data[(int)(efe_buff_data_efe_file_no[(int)(now_buff_no)])][i][efe_ani_idx[(int)(now_buff_no)][efe_idx]*2]&65280)==49152))
    {
    efe_ani_cnt[(int)(now_buff_no)][efe_idx]=0;
    efe_ani_idx[(int)(now_buff_no)][efe_idx]=0;
   }
 }
else if((img_chg_flg!=0)){
 // If a change entry was read without the step ending, the step moves back so the change entry is
 // read again next tick.
 efe_ani_idx[(int)(now_buff_no)][efe_idx]-=1;
 }
}
else if((img_chg_flg!=0)){
 efe_ani_idx[(int)(now_buff_no)][efe_idx]-=1;
 }
// A finished previous slot finishes this one too, so a command ends with the command that governs
// it.
if((((int)(efe_ani_idx[(int)(now_buff_no)][keep_efe_idx])&255)==255) && (roll_bun_data_flg==false))
  {
  efe_ani_idx[(int)(now_buff_no)][efe_idx]=unchecked((sbyte)255);
}

 if(roll_bun_data_flg==false)
{
keep_efe_idx=efe_idx;
efe_idx++;
}

x=kx;
y=ky;
oku_flg=0;
tenmetu_draw_flg=0;
}
else
if(((temp&65280)==2048)){
if(efe_buff_data_wait_cnt[(int)(now_buff_no)]>0){
 efe_buff_data_wait_cnt[(int)(now_buff_no)]--;
 if(((int)(efe_buff_data_wait_cnt[(int)(now_buff_no)])<=0))
  {
  efe_ani_idx[(int)(now_buff_no)][efe_idx]=unchecked((sbyte)255);
}

 else
{
  return 0;
}

}

if(efe_idx>(int)(efe_buff_data_efe_ani_end_idx[(int)(now_buff_no)])){
efe_buff_data_wait_cnt[(int)(now_buff_no)]=(sbyte)(temp&255);
efe_buff_data_efe_ani_end_idx[(int)(now_buff_no)]=(sbyte)(efe_idx);
return 0;
}

keep_efe_idx=efe_idx;
efe_idx++;
}
else
if(((temp&65280)==2304)){
i=(int)(temp&255);
EnDataInit(i,efe_ani_idx[(int)(now_buff_no)][efe_idx]);
tempp[0]=count;
set_en_data(tempp,efe_idx);
count=tempp[0];
Play_Ptn_En(count,(int)(((efe_en_ani_R&255)<<KEY_DIR_3)|((efe_en_ani_G&255)<<8)|(efe_en_ani_B&255)),x,y,(int)(efe_en_ani_Thi),(int)(efe_en_ani_nflg),(int)((int)(all_efe_time[(int)(now_buff_no)])));
if(roll_bun_data_flg==false){
 efe_ani_cnt[(int)(now_buff_no)][efe_idx]++;
 if((efe_ani_cnt[(int)(now_buff_no)][efe_idx]>=efe_en_ani_koma))
 {
  efe_ani_cnt[(int)(now_buff_no)][efe_idx]=0;
  efe_ani_idx[(int)(now_buff_no)][efe_idx]++;
  if(ply_en_size[(int)(efe_buff_data_efe_file_no[(int)(now_buff_no)])][i]<=efe_ani_idx[(int)(now_buff_no)][efe_idx])
    {
    if(((efe_en_ani_rflg&255)==1)){
    efe_ani_cnt[(int)(now_buff_no)][efe_idx]=0;
    efe_ani_idx[(int)(now_buff_no)][efe_idx]=0;
  }
  else
	{
    efe_ani_idx[(int)(now_buff_no)][efe_idx]=unchecked((sbyte)255);
    efe_ani_idx[(int)(now_buff_no)][keep_efe_idx]=unchecked((sbyte)255);
  }
}
 }
}

if((((int)(efe_ani_idx[(int)(now_buff_no)][keep_efe_idx])&255)==255) && (roll_bun_data_flg==false))
  {
  efe_ani_idx[(int)(now_buff_no)][efe_idx]=unchecked((sbyte)255);
}

 if(roll_bun_data_flg==false)
{
keep_efe_idx=efe_idx;
efe_idx++;
}

x=kx;
y=ky;
tenmetu_draw_flg=0;
}
else
if(((temp&65280)==2560)){
i=(int)(temp&255);
SiDataInit(i,efe_ani_idx[(int)(now_buff_no)][efe_idx]);
// si_count and clear_flg are locals, so they carry between such commands within one call.
tempp[0]=si_count;
tempp[1]=clear_flg;
set_si_data(tempp,efe_idx);
si_count=tempp[0];
clear_flg=tempp[1];
Play_Ptn_Si(si_count,clear_flg,(int)(((efe_si_ani_R1&255)<<KEY_DIR_3)|((efe_si_ani_G1&255)<<8)|(efe_si_ani_B1&255)),(int)(((efe_si_ani_R2&255)<<KEY_DIR_3)|((efe_si_ani_G2&255)<<8)|(efe_si_ani_B2&255)),x,y,(int)(efe_si_ani_Thi),(int)(efe_si_ani_nflg),(int)(efe_si_ani_gflg),(int)((int)(all_efe_time[(int)(now_buff_no)])));
if(roll_bun_data_flg==false){
 efe_ani_cnt[(int)(now_buff_no)][efe_idx]++;
 if((efe_ani_cnt[(int)(now_buff_no)][efe_idx]>=efe_si_ani_koma))
 {
  efe_ani_cnt[(int)(now_buff_no)][efe_idx]=0;
  efe_ani_idx[(int)(now_buff_no)][efe_idx]++;
  if(ply_si_size[(int)(efe_buff_data_efe_file_no[(int)(now_buff_no)])][i]<=efe_ani_idx[(int)(now_buff_no)][efe_idx])
    {
    if(((efe_si_ani_rflg&255)==1)){
    efe_ani_cnt[(int)(now_buff_no)][efe_idx]=0;
    efe_ani_idx[(int)(now_buff_no)][efe_idx]=0;
  }
  else
	{
    efe_ani_idx[(int)(now_buff_no)][efe_idx]=unchecked((sbyte)255);
    efe_ani_idx[(int)(now_buff_no)][keep_efe_idx]=unchecked((sbyte)255);
  }
}
 }
}

if((((int)(efe_ani_idx[(int)(now_buff_no)][keep_efe_idx])&255)==255) && (roll_bun_data_flg==false))
  {
  efe_ani_idx[(int)(now_buff_no)][efe_idx]=unchecked((sbyte)255);
}

 if(roll_bun_data_flg==false)
{
keep_efe_idx=efe_idx;
efe_idx++;
}

x=kx;
y=ky;
tenmetu_draw_flg=0;
}
else
if(((temp&65280)==2816)){
oku_flg=1;
if(efe_end_pat_chk(efe_idx+1)==0)
{
  efe_ani_idx[(int)(now_buff_no)][efe_idx]=unchecked((sbyte)255);
oku_flg=0;
}

keep_efe_idx=efe_idx;
efe_idx++;
}
else
if(((temp&65280)==3072)){
  // This command finishes its slot at once, so it acts on a single pass.
  efe_ani_idx[(int)(now_buff_no)][efe_idx]=unchecked((sbyte)255);
if(roll_bun_data_flg==false){
keep_efe_idx=efe_idx;
efe_idx++;
}

x=kx;
y=ky;
tenmetu_draw_flg=0;
}
else
if(((temp&65280)==3328)){
i=(int)(temp&255);
LiDataInit(i,efe_ani_idx[(int)(now_buff_no)][efe_idx]);
Play_Ptn_Li(i,(int)(((efe_li_ani_R1&255)<<KEY_DIR_3)|((efe_li_ani_G1&255)<<8)|(efe_li_ani_B1&255)),x,y,(int)(efe_li_ani_line_num),(int)(efe_li_ani_koma),(int)(efe_ani_cnt[(int)(now_buff_no)][efe_idx]),(int)(efe_ani_idx[(int)(now_buff_no)][efe_idx]));
if(roll_bun_data_flg==false){
 efe_ani_cnt[(int)(now_buff_no)][efe_idx]++;
 if((efe_ani_cnt[(int)(now_buff_no)][efe_idx]>=efe_li_ani_koma))
 {
  efe_ani_cnt[(int)(now_buff_no)][efe_idx]=0;
  efe_ani_idx[(int)(now_buff_no)][efe_idx]++;
  if(ply_li_size[(int)(efe_buff_data_efe_file_no[(int)(now_buff_no)])][i]<=efe_ani_idx[(int)(now_buff_no)][efe_idx])
   {
    if(((efe_li_ani_rflg&255)==1)){
    efe_ani_cnt[(int)(now_buff_no)][efe_idx]=0;
    efe_ani_idx[(int)(now_buff_no)][efe_idx]=0;
  }
  else
	{
    efe_ani_idx[(int)(now_buff_no)][efe_idx]=unchecked((sbyte)255);
    efe_ani_idx[(int)(now_buff_no)][keep_efe_idx]=unchecked((sbyte)255);
   }
 }
 }
 }

if((((int)(efe_ani_idx[(int)(now_buff_no)][keep_efe_idx])&255)==255) && (roll_bun_data_flg==false)){
    efe_ani_idx[(int)(now_buff_no)][efe_idx]=unchecked((sbyte)255);
}

 if(roll_bun_data_flg==false)
{
keep_efe_idx=efe_idx;
efe_idx++;
}

x=kx;
y=ky;
tenmetu_draw_flg=0;
}
else
if(((temp&65280)==3584)){
tenmetu_draw_flg=1;
if(efe_end_pat_chk(efe_idx+1)==0){
  efe_ani_idx[(int)(now_buff_no)][efe_idx]=unchecked((sbyte)255);
tenmetu_draw_flg=0;
}

keep_efe_idx=efe_idx;
efe_idx++;
}
else
if(((temp&65280)==3840)){
if(efe_buff_data_shake_cnt[(int)(now_buff_no)]>0){
 efe_buff_data_shake_cnt[(int)(now_buff_no)]--;
 back_shake=true;
 if(((int)(efe_buff_data_shake_cnt[(int)(now_buff_no)])<=0))
  {
  efe_ani_idx[(int)(now_buff_no)][efe_idx]=unchecked((sbyte)255);
  back_shake=false;
}

}

if(efe_idx>(int)(efe_buff_data_efe_ani_end_idx[(int)(now_buff_no)])){
i=(int)(temp&255);
efe_buff_data_shake_cnt[(int)(now_buff_no)]=(sbyte)(i);
efe_buff_data_efe_ani_end_idx[(int)(now_buff_no)]=(sbyte)(efe_idx);
back_shake=true;
}
keep_efe_idx=efe_idx;
efe_idx++;
}
else
if(((temp&65280)==(int)(SYS_KEY_BUTTON_MOVE))){
if(efe_end_pat_chk(efe_idx+1)==0)
{
  efe_ani_idx[(int)(now_buff_no)][efe_idx]=unchecked((sbyte)255);
}

else
{
img_alpha_level=1;
}

keep_efe_idx=efe_idx;
efe_idx++;
}
else
if(((temp&65280)==1792)){
if(efe_end_pat_chk(efe_idx+1)==0)
{
  efe_ani_idx[(int)(now_buff_no)][efe_idx]=unchecked((sbyte)255);
}

else
{
img_alpha_level=2;
}

keep_efe_idx=efe_idx;
efe_idx++;
}
else
if(((temp&65280)==4352)){
if(efe_end_pat_chk(efe_idx+1)==0)
{
  efe_ani_idx[(int)(now_buff_no)][efe_idx]=unchecked((sbyte)255);
}

else
{
img_alpha_level=3;
}

keep_efe_idx=efe_idx;
efe_idx++;
}
else
if(((temp&65280)==4096)){
if(efe_end_pat_chk(efe_idx+1)==0)
{
  efe_ani_idx[(int)(now_buff_no)][efe_idx]=unchecked((sbyte)255);
}

else
{
img_hanten_mode=1;
}

keep_efe_idx=efe_idx;
efe_idx++;
}
else
if(((temp&65280)==1280)){
// Scans forward for the next move or rotation command. If there is none before KEY_DIR_28, or that
// slot has finished, this slot finishes. Otherwise the scale is the low byte times 10, so 15 gives
// 150.
b=efe_idx+1;
for(;b<(int)(KEY_DIR_28);b++){
flg=ply_efe_data[(int)(efe_buff_data_efe_file_no[(int)(now_buff_no)])][(int)(ply_efe_no)][b];
if(((flg&65280)==(int)(SYS_KEY_BUTTON_ON)) || ((flg&65280)==1536) || ((flg&65280)==4608) || ((flg&65280)==(int)(SYS_KEY_BUTTON_OFF))){
break;
 }
}

if((((int)(KEY_DIR_28)==b) || (((efe_ani_idx[(int)(now_buff_no)][b])&255)==255))){
  efe_ani_idx[(int)(now_buff_no)][efe_idx]=unchecked((sbyte)255);
}

else
{
i=(int)(temp&255);
img_scale_level=(short)(i*10);
}

keep_efe_idx=efe_idx;
efe_idx++;
}

// Each handled command counts once, so a recursive call with end_cnt 1 returns after one command.
if(end_cnt>0){
   end_cnt--;
  if(((int)(end_cnt)<=0)){
    return efe_idx;
  }
}
 }

 }

/// <summary>
/// Resets the draw state and runs the effect from slot 0. With end_cnt -1, EfeDataSet returns only
/// 0, -1 or -2, so the loop body runs once per call.
/// </summary>
void play_effect(short ply_efe_no,int x,int y)
{
short efe_idx=0;
img_kaiten_ang=0;
 img_alpha_level=0;
 img_hanten_mode=0;
 img_scale_level=100;
 efe_mov_ani_scale=4096;
 efe_rol_ani_scale=4096;
 oku_flg=0;
 non_draw_flg=false;
while(true){
  keep_efe_idx=efe_idx;
  roll_bun_data_flg=false;
  efe_idx=(short)EfeDataSet(ply_efe_no,efe_idx,x,y,-1,-1);
  if(efe_idx<=0){
   efe_act_end_chk();
    // After -1, the buffer is flagged as ended when efe_end_check returns 1. After -2, every
    // slot's step and counter are cleared, the end index is set to -1, and the wait and shake
    // counts are cleared, so the effect replays.
    if(efe_idx==-1){
       if(efe_end_check()==1){
         efe_buff_data_end_flg[(int)(now_buff_no)]=1;
       }
   }
    else if(efe_idx==-2){
     if(efe_end_check()==1){
        for(int a=0;a<60;a++){
          for(int b=0;b<(int)(KEY_DIR_28);b++){
             efe_ani_cnt[(int)(now_buff_no)][b]=0;
             efe_ani_idx[(int)(now_buff_no)][b]=0;
           }
            efe_buff_data_efe_ani_end_idx[(int)(now_buff_no)]=-1;
             efe_buff_data_wait_cnt[(int)(now_buff_no)]=0;
             efe_buff_data_shake_cnt[(int)(now_buff_no)]=0;
             }
        }
    }
     break;
   }
 }

 }

/// <summary>
/// Looks for any unfinished move or rotation command in the buffer's own effect. If there is none,
/// it marks every slot finished and stops the shake, ending effects that have nothing left to drive
/// them.
/// </summary>
void efe_act_end_chk()
{
int i=0;
int i2=0;
i=0;
while(true){
 if(((efe_ani_idx[(int)(now_buff_no)][i])&255)!=255)
 {
short temp=ply_efe_data[(int)(efe_buff_data_efe_file_no[(int)(now_buff_no)])][(int)(efe_buff_data_efe_no[(int)(now_buff_no)])][i];
   if(((temp&65280)==(int)(SYS_KEY_BUTTON_ON)) || ((temp&65280)==1536) || ((temp&65280)==4608) || ((temp&65280)==(int)(SYS_KEY_BUTTON_OFF)))
{
i2++;
break;
}
}


i++;
if(i>=ply_efe_size[(int)(efe_buff_data_efe_file_no[(int)(now_buff_no)])][(int)(efe_buff_data_efe_no[(int)(now_buff_no)])]){
break;
}
 }

 if(i2==0){
i=0;
for(i=0;i<ply_efe_size[(int)(efe_buff_data_efe_file_no[(int)(now_buff_no)])][(int)(efe_buff_data_efe_no[(int)(now_buff_no)])];i++){
  efe_ani_idx[(int)(now_buff_no)][i]=unchecked((sbyte)255);
}

back_shake=false;
efe_buff_data_shake_cnt[(int)(now_buff_no)]=0;
}

 }

}
