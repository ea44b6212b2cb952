/*
 * Loads effect data files into per-file pattern tables, then runs up to 60 effect slots that read
 * from those tables. `LoadEffectData` reads a resource into the shared `any_buff` and hands it to
 * `readb_efe_data`, which splits it into eight pattern sections (`efe`, `img`, `mov`, `rol`,
 * `li`/`lip`, `en`, `si`, `km`). Each section becomes jagged `Int16` arrays indexed by file number
 * and pattern number. At runtime, `efe_req` claims a free slot, `efe_control` ticks every active
 * slot each call by setting `now_buff_no` and calling `play_effect`, and `efe_kill` or `efe_init`
 * return a slot to the free state. `efe_buff_reset` drops the loaded tables for file 0.
 */
using System;
using UnityEngine;

//-----------------------
// エフェクトメイン遊び
//
//-----------------------
public partial class gameSystem
{
	/// <summary>
	/// Parses one effect file starting at `buff_idx`. All multi-byte values are little-endian
	/// 16-bit. The header holds eight (count, offset) pairs, 32 bytes in all. Each count sizes its
	/// outer tables, and each offset is measured from `top`. A section is parsed only when the
	/// running cursor equals its recorded offset. If a section is skipped, the cursor does not
	/// move, so later sections are compared against that same position.
	/// </summary>
	private void readb_efe_data(sbyte[] buff, int buff_idx, int efe_file_cnt)
	{
		int i;
		int j;
		int k;
		int[] work = new int[8];
		int[] h_ofs_buff = new int[8];
		int top = buff_idx;

		int line_cnt;
		int lp_work = 0;

		work[0] = (int)(buff[buff_idx]&0xff)|(((int)buff[buff_idx+1]&0xff)<<8);
		EPtnDataCnt[efe_file_cnt] = (Int16)(work[0]);
		// `efe_num_max` is overwritten on every call, so `efe_req` validates against the most
		// recently loaded file.
		efe_num_max = (Int16)work[0];
		ply_efe_data[efe_file_cnt] = new Int16[work[0]][];
		ply_efe_size[efe_file_cnt] = new sbyte[work[0]];
		buff_idx+=2;

		h_ofs_buff[0] = (int)(buff[buff_idx]&0xff)|(((int)buff[buff_idx+1]&0xff)<<8);
		buff_idx+=2;

		work[1] = (int)(buff[buff_idx]&0xff)|(((int)buff[buff_idx+1]&0xff)<<8);
		PtnDataCnt[efe_file_cnt] = (Int16)work[1];
		ply_img_data[efe_file_cnt] = new Int16[work[1]][];
		ply_img_no[efe_file_cnt] = new sbyte[work[1]];
		ply_cut_no[efe_file_cnt] = new sbyte[work[1]];
		ply_img_size[efe_file_cnt] = new sbyte[work[1]];
		buff_idx+=2;

		h_ofs_buff[1] = (int)(buff[buff_idx]&0xff)|(((int)buff[buff_idx+1]&0xff)<<8);
		buff_idx+=2;

		work[2] = (int)(buff[buff_idx]&0xff)|(((int)buff[buff_idx+1]&0xff)<<8);
		MPtnDataCnt[efe_file_cnt] = (Int16)work[2];
		ply_mov_data[efe_file_cnt] = new Int16[work[2]][];
		ply_mov_size[efe_file_cnt] = new sbyte[work[2]];
		buff_idx+=2;

		h_ofs_buff[2] = (int)(buff[buff_idx]&0xff)|(((int)buff[buff_idx+1]&0xff)<<8);
		buff_idx+=2;

		work[3] = (int)(buff[buff_idx]&0xff)|(((int)buff[buff_idx+1]&0xff)<<8);
		RPtnDataCnt[efe_file_cnt] = (Int16)work[3];
		ply_rol_data[efe_file_cnt] = new Int16[work[3]][];
		ply_rol_size[efe_file_cnt] = new sbyte[work[3]];
		buff_idx+=2;

		h_ofs_buff[3] = (int)(buff[buff_idx]&0xff)|(((int)buff[buff_idx+1]&0xff)<<8);
		buff_idx+=2;

		work[4] = (int)(buff[buff_idx]&0xff)|(((int)buff[buff_idx+1]&0xff)<<8);
		LiPtnDataCnt[efe_file_cnt] = (Int16)work[4];
		ply_li_data[efe_file_cnt] = new Int16[work[4]][];
		ply_li_size[efe_file_cnt] = new sbyte[work[4]];
		ply_lip_data[efe_file_cnt] = new Int16[work[4]][];
		ply_lip_size[efe_file_cnt] = new sbyte[work[4]];
		buff_idx+=2;

		h_ofs_buff[4] = (int)(buff[buff_idx]&0xff)|(((int)buff[buff_idx+1]&0xff)<<8);
		buff_idx+=2;

		work[5] = (int)(buff[buff_idx]&0xff)|(((int)buff[buff_idx+1]&0xff)<<8);
		EnPtnDataCnt[efe_file_cnt] = (Int16)work[5];
		ply_en_data[efe_file_cnt] = new Int16[work[5]][];
		ply_en_size[efe_file_cnt] = new sbyte[work[5]];
		buff_idx+=2;

		h_ofs_buff[5] = (int)(buff[buff_idx]&0xff)|(((int)buff[buff_idx+1]&0xff)<<8);
		buff_idx+=2;

		work[6] = (int)(buff[buff_idx]&0xff)|(((int)buff[buff_idx+1]&0xff)<<8);
		SiPtnDataCnt[efe_file_cnt] = (Int16)work[6];
		ply_si_data[efe_file_cnt] = new Int16[work[6]][];
		ply_si_size[efe_file_cnt] = new sbyte[work[6]];
		buff_idx+=2;

		h_ofs_buff[6] = (int)(buff[buff_idx]&0xff)|(((int)buff[buff_idx+1]&0xff)<<8);
		buff_idx+=2;

		work[7] = (int)(buff[buff_idx]&0xff)|(((int)buff[buff_idx+1]&0xff)<<8);
		KmPtnDataCnt[efe_file_cnt] = (Int16)work[7];
		ply_km_data[efe_file_cnt] = new Int16[work[7]][];
		ply_km_size[efe_file_cnt] = new sbyte[work[7]];
		buff_idx+=2;

		h_ofs_buff[7] = (int)(buff[buff_idx]&0xff)|(((int)buff[buff_idx+1]&0xff)<<8);
		buff_idx+=2;

		// `efe` section, per pattern: a count byte n, then n 16-bit values. The row has n+1 slots,
		// so its last slot stays 0.
		if(buff_idx-top==h_ofs_buff[0]) {
			for(i=0;i<work[0];i++) {
				ply_efe_size[efe_file_cnt][i]=(sbyte)(buff[buff_idx]&0xff);
				ply_efe_data[efe_file_cnt][i]=new Int16[ply_efe_size[efe_file_cnt][i]+1];
				buff_idx+=1;
				for(j=0;j<ply_efe_size[efe_file_cnt][i];j++) {
					ply_efe_data[efe_file_cnt][i][j]=(Int16)((int)(buff[buff_idx]&0xff)|(((int)buff[buff_idx+1]&0xff)<<8));
					buff_idx+=2;
				}
			}
		}

		// `img` section, per pattern: three signed bytes (cut, image, size), then size entries of
		// 3 bytes each. Each entry is unpacked into two slots: a 16-bit value at 2j and an
		// unsigned byte at 2j+1.
		if(buff_idx-top==h_ofs_buff[1]) {
			for(i=0;i<work[1];i++) {
				ply_cut_no[efe_file_cnt][i]=(sbyte)buff[buff_idx++];
				ply_img_no[efe_file_cnt][i]=(sbyte)buff[buff_idx++];
				ply_img_size[efe_file_cnt][i]=(sbyte)buff[buff_idx++];
				ply_img_data[efe_file_cnt][i]=new Int16[ply_img_size[efe_file_cnt][i]*2];
				for(j=0;j<ply_img_size[efe_file_cnt][i];j++) {
					ply_img_data[efe_file_cnt][i][0+j*2]=(Int16)((buff[buff_idx]&0xff)|(((int)buff[buff_idx+1]&0xff)<<8));
					buff_idx+=2;
					ply_img_data[efe_file_cnt][i][1+j*2]=(Int16)(buff[buff_idx++]&0xff);
				}
			}
		}

		// `mov` section, per pattern: a count byte, two 16-bit header values in slots 0 and 1,
		// then 20-byte entries expanded into 14 slots each at 2+j*14. For example, entry j=1 fills
		// slots 16 through 29. Slots 14 and 15 of each entry hold unsigned bytes (0..255). The
		// `(sbyte)` casts keep the other single bytes signed.
		if(buff_idx-top==h_ofs_buff[2]) {
			for(i=0;i<work[2];i++) {
				ply_mov_size[efe_file_cnt][i]=(sbyte)(buff[buff_idx]&0xff);
				ply_mov_data[efe_file_cnt][i]=new Int16[ply_mov_size[efe_file_cnt][i]*14+2];
				buff_idx+=1;
				ply_mov_data[efe_file_cnt][i][0]=(Int16)((int)(buff[buff_idx]&0xff)|(((int)buff[buff_idx+1]&0xff)<<8));
				buff_idx+=2;
				ply_mov_data[efe_file_cnt][i][1]=(Int16)((int)(buff[buff_idx]&0xff)|(((int)buff[buff_idx+1]&0xff)<<8));
				buff_idx+=2;
				for(j=0;j<ply_mov_size[efe_file_cnt][i];j++) {
					ply_mov_data[efe_file_cnt][i][2+j*14]=(Int16)((int)(buff[buff_idx]&0xff)|(((int)buff[buff_idx+1]&0xff)<<8));
					ply_mov_data[efe_file_cnt][i][3+j*14]=(Int16)((int)(buff[buff_idx+2]&0xff)|(((int)buff[buff_idx+3]&0xff)<<8));
					ply_mov_data[efe_file_cnt][i][4+j*14]=(Int16)((int)(buff[buff_idx+4]&0xff)|(((int)buff[buff_idx+5]&0xff)<<8));
					ply_mov_data[efe_file_cnt][i][5+j*14]=(Int16)((int)(buff[buff_idx+6]&0xff)|(((int)buff[buff_idx+7]&0xff)<<8));
					ply_mov_data[efe_file_cnt][i][6+j*14]=(sbyte)buff[buff_idx+8];
					ply_mov_data[efe_file_cnt][i][7+j*14]=(sbyte)buff[buff_idx+9];
					ply_mov_data[efe_file_cnt][i][8+j*14]=(sbyte)(buff[buff_idx+10]&0xff);
					ply_mov_data[efe_file_cnt][i][9+j*14]=(sbyte)(buff[buff_idx+11]&0xff);
					ply_mov_data[efe_file_cnt][i][10+j*14]=(Int16)((int)(buff[buff_idx+12]&0xff)|(((int)buff[buff_idx+13]&0xff)<<8));
					ply_mov_data[efe_file_cnt][i][11+j*14]=(sbyte)(buff[buff_idx+14]&0xff);
					ply_mov_data[efe_file_cnt][i][12+j*14]=(sbyte)(buff[buff_idx+15]&0xff);
					ply_mov_data[efe_file_cnt][i][13+j*14]=(Int16)((int)(buff[buff_idx+16]&0xff)|(((int)buff[buff_idx+17]&0xff)<<8));
					ply_mov_data[efe_file_cnt][i][14+j*14]=(Int16)(buff[buff_idx+18]&0xff);
					ply_mov_data[efe_file_cnt][i][15+j*14]=(Int16)(buff[buff_idx+19]&0xff);
					buff_idx+=20;
				}
			}
		}

		// `rol` section: like `mov`, but the header is 3 bytes (an unsigned byte in slot 0, a
		// 16-bit value in slot 1). Each entry is 19 bytes, because offsets 8 through 14 are seven
		// single bytes filling slots 6 through 12.
		if(buff_idx-top==h_ofs_buff[3]) {
			for(i=0;i<work[3];i++) {
				ply_rol_size[efe_file_cnt][i]=(sbyte)(buff[buff_idx]&0xff);
				ply_rol_data[efe_file_cnt][i]=new Int16[ply_rol_size[efe_file_cnt][i]*14+2];
				buff_idx+=1;
				ply_rol_data[efe_file_cnt][i][0]=(Int16)(buff[buff_idx]&0xff);
				ply_rol_data[efe_file_cnt][i][1]=(Int16)((int)(buff[buff_idx+1]&0xff)|(((int)buff[buff_idx+2]&0xff)<<8));
				buff_idx+=3;
				for(j=0;j<ply_rol_size[efe_file_cnt][i];j++) {
					ply_rol_data[efe_file_cnt][i][2+j*14]=(Int16)((int)(buff[buff_idx]&0xff)|(((int)buff[buff_idx+1]&0xff)<<8));
					ply_rol_data[efe_file_cnt][i][3+j*14]=(Int16)((int)(buff[buff_idx+2]&0xff)|(((int)buff[buff_idx+3]&0xff)<<8));
					ply_rol_data[efe_file_cnt][i][4+j*14]=(Int16)((int)(buff[buff_idx+4]&0xff)|(((int)buff[buff_idx+5]&0xff)<<8));
					ply_rol_data[efe_file_cnt][i][5+j*14]=(Int16)((int)(buff[buff_idx+6]&0xff)|(((int)buff[buff_idx+7]&0xff)<<8));
					ply_rol_data[efe_file_cnt][i][6+j*14]=(sbyte)buff[buff_idx+8];
					ply_rol_data[efe_file_cnt][i][7+j*14]=(sbyte)buff[buff_idx+9];
					ply_rol_data[efe_file_cnt][i][8+j*14]=(sbyte)buff[buff_idx+10];
					ply_rol_data[efe_file_cnt][i][9+j*14]=(sbyte)buff[buff_idx+11];
					ply_rol_data[efe_file_cnt][i][10+j*14]=(sbyte)(buff[buff_idx+12]&0xff);
					ply_rol_data[efe_file_cnt][i][11+j*14]=(sbyte)(buff[buff_idx+13]&0xff);
					ply_rol_data[efe_file_cnt][i][12+j*14]=(sbyte)(buff[buff_idx+14]&0xff);
					ply_rol_data[efe_file_cnt][i][13+j*14]=(Int16)((int)(buff[buff_idx+15]&0xff)|(((int)buff[buff_idx+16]&0xff)<<8));
					ply_rol_data[efe_file_cnt][i][14+j*14]=(Int16)(buff[buff_idx+17]&0xff);
					ply_rol_data[efe_file_cnt][i][15+j*14]=(Int16)(buff[buff_idx+18]&0xff);
					buff_idx+=19;
				}
			}
		}

		// `li`/`lip` section, per pattern: a group count byte, a point count byte, and 4 header
		// bytes into `li` slots 0 to 3. Then each group has 2 bytes (its first is the line count)
		// followed by that many 4-byte point records. `line_cnt_keep` keeps each group's line
		// count separately.
		if(buff_idx-top==h_ofs_buff[4]) {
			line_cnt_keep[efe_file_cnt] = new Int16[work[4]][];
			for(i=0;i<work[4];i++) {
				ply_li_size[efe_file_cnt][i]=(sbyte)(buff[buff_idx]&0xff);
				ply_li_data[efe_file_cnt][i]=new Int16[ply_li_size[efe_file_cnt][i]*2+4];
				buff_idx+=1;
				ply_lip_size[efe_file_cnt][i]=(sbyte)(buff[buff_idx]&0xff);
				ply_lip_data[efe_file_cnt][i]=new Int16[ply_lip_size[efe_file_cnt][i]*4];
				line_cnt_keep[efe_file_cnt][i]=new Int16[ply_li_size[efe_file_cnt][i]];
				buff_idx+=1;
				ply_li_data[efe_file_cnt][i][0]=(Int16)(buff[buff_idx]&0xff);
				ply_li_data[efe_file_cnt][i][1]=(Int16)(buff[buff_idx+1]&0xff);
				ply_li_data[efe_file_cnt][i][2]=(Int16)(buff[buff_idx+2]&0xff);
				ply_li_data[efe_file_cnt][i][3]=(Int16)(buff[buff_idx+3]&0xff);
				buff_idx+=4;
				// `lp_work` is the running total of points already written for this pattern, so
				// each group's records follow the previous group's in `ply_lip_data`. With line
				// counts 2 and 3, records 0 and 1, then records 2 through 4, are filled. So the
				// `lip` size byte must be at least the sum of the line counts.
				lp_work=0;
				for(j=0;j<ply_li_size[efe_file_cnt][i];j++) {
					ply_li_data[efe_file_cnt][i][4+j*2]=(Int16)(buff[buff_idx]&0xff);
					ply_li_data[efe_file_cnt][i][5+j*2]=(Int16)(buff[buff_idx+1]&0xff);
					buff_idx+=2;
					line_cnt=ply_li_data[efe_file_cnt][i][4+j*2];
					line_cnt_keep[efe_file_cnt][i][j]=(Int16)line_cnt;
					for(k=0;k<ply_li_data[efe_file_cnt][i][4+j*2];k++) {
						// Point bytes are copied without masking, so they are stored as signed
						// values (-128..127).
						ply_lip_data[efe_file_cnt][i][0+k*4+lp_work*4]=buff[buff_idx+0];
						ply_lip_data[efe_file_cnt][i][1+k*4+lp_work*4]=buff[buff_idx+1];
						ply_lip_data[efe_file_cnt][i][2+k*4+lp_work*4]=buff[buff_idx+2];
						ply_lip_data[efe_file_cnt][i][3+k*4+lp_work*4]=buff[buff_idx+3];
						buff_idx+=4;
					}
					lp_work+=line_cnt;
				}
			}
		}

		// `en` section, per pattern: a count byte, one unsigned byte in slot 0, then 10-byte
		// entries (a 16-bit value and eight single bytes). Entries are stored at stride 9 from
		// slot 1. The row is allocated at 10 per entry, so its trailing slots stay 0.
		if(buff_idx-top==h_ofs_buff[5]) {
			for(i=0;i<work[5];i++) {
				ply_en_size[efe_file_cnt][i]=(sbyte)(buff[buff_idx]&0xff);
				ply_en_data[efe_file_cnt][i]=new Int16[ply_en_size[efe_file_cnt][i]*10+1];
				buff_idx+=1;
				ply_en_data[efe_file_cnt][i][0]=(Int16)(buff[buff_idx]&0xff);
				buff_idx+=1;
				for(j=0;j<ply_en_size[efe_file_cnt][i];j++) {
					ply_en_data[efe_file_cnt][i][1+j*9]=(Int16)((int)(buff[buff_idx]&0xff)|(((int)buff[buff_idx+1]&0xff)<<8));
					ply_en_data[efe_file_cnt][i][2+j*9]=(sbyte)buff[buff_idx+2];
					ply_en_data[efe_file_cnt][i][3+j*9]=(sbyte)buff[buff_idx+3];
					ply_en_data[efe_file_cnt][i][4+j*9]=(sbyte)(buff[buff_idx+4]&0xff);
					ply_en_data[efe_file_cnt][i][5+j*9]=(sbyte)(buff[buff_idx+5]&0xff);
					ply_en_data[efe_file_cnt][i][6+j*9]=(sbyte)(buff[buff_idx+6]&0xff);
					ply_en_data[efe_file_cnt][i][7+j*9]=(sbyte)(buff[buff_idx+7]&0xff);
					ply_en_data[efe_file_cnt][i][8+j*9]=(sbyte)(buff[buff_idx+8]&0xff);
					ply_en_data[efe_file_cnt][i][9+j*9]=(sbyte)(buff[buff_idx+9]&0xff);
					buff_idx+=10;
				}
			}
		}

		// `si` section, per pattern: a count byte, one byte in slot 0, then 19-byte entries (four
		// 16-bit values and eleven single bytes) stored at stride 15 from slot 1.
		if(buff_idx-top==h_ofs_buff[6]) {
			for(i=0;i<work[6];i++) {
				ply_si_size[efe_file_cnt][i]=(sbyte)(buff[buff_idx]&0xff);
				ply_si_data[efe_file_cnt][i]=new Int16[ply_si_size[efe_file_cnt][i]*15+1];
				buff_idx+=1;
				ply_si_data[efe_file_cnt][i][0]=(Int16)(buff[buff_idx]&0xff);
				buff_idx+=1;
				for(j=0;j<ply_si_size[efe_file_cnt][i];j++) {
					ply_si_data[efe_file_cnt][i][1+j*15]=(Int16)((int)(buff[buff_idx]&0xff)|(((int)buff[buff_idx+1]&0xff)<<8));
					ply_si_data[efe_file_cnt][i][2+j*15]=(Int16)((int)(buff[buff_idx+2]&0xff)|(((int)buff[buff_idx+3]&0xff)<<8));
					ply_si_data[efe_file_cnt][i][3+j*15]=(Int16)((int)(buff[buff_idx+4]&0xff)|(((int)buff[buff_idx+5]&0xff)<<8));
					ply_si_data[efe_file_cnt][i][4+j*15]=(Int16)((int)(buff[buff_idx+6]&0xff)|(((int)buff[buff_idx+7]&0xff)<<8));
					ply_si_data[efe_file_cnt][i][5+j*15]=(sbyte)buff[buff_idx+8];
					ply_si_data[efe_file_cnt][i][6+j*15]=(sbyte)(buff[buff_idx+9]&0xff);
					ply_si_data[efe_file_cnt][i][7+j*15]=(sbyte)(buff[buff_idx+10]&0xff);
					ply_si_data[efe_file_cnt][i][8+j*15]=(sbyte)(buff[buff_idx+11]&0xff);
					ply_si_data[efe_file_cnt][i][9+j*15]=(sbyte)(buff[buff_idx+12]&0xff);
					ply_si_data[efe_file_cnt][i][10+j*15]=(sbyte)(buff[buff_idx+13]&0xff);
					ply_si_data[efe_file_cnt][i][11+j*15]=(sbyte)(buff[buff_idx+14]&0xff);
					ply_si_data[efe_file_cnt][i][12+j*15]=(sbyte)(buff[buff_idx+15]&0xff);
					ply_si_data[efe_file_cnt][i][13+j*15]=(sbyte)(buff[buff_idx+16]&0xff);
					ply_si_data[efe_file_cnt][i][14+j*15]=(sbyte)(buff[buff_idx+17]&0xff);
					ply_si_data[efe_file_cnt][i][15+j*15]=(sbyte)(buff[buff_idx+18]&0xff);
					buff_idx+=19;
				}
			}
		}

		// `km` section, per pattern: a count byte, one byte in slot 0, then 19-byte entries (six
		// 16-bit values and seven single bytes) stored at stride 13 from slot 1.
		if(buff_idx-top==h_ofs_buff[7]) {
			for(i=0;i<work[7];i++) {
				ply_km_size[efe_file_cnt][i]=(sbyte)(buff[buff_idx]&0xff);
				ply_km_data[efe_file_cnt][i]=new Int16[ply_km_size[efe_file_cnt][i]*13+1];
				buff_idx+=1;
				ply_km_data[efe_file_cnt][i][0]=(Int16)(buff[buff_idx]&0xff);
				buff_idx+=1;
				for(j=0;j<ply_km_size[efe_file_cnt][i];j++) {
					// Here the high byte is shifted without masking. After the cast to `Int16`,
					// the low 16 bits are the same as in the masked form used elsewhere.
					ply_km_data[efe_file_cnt][i][1+j*13]=(Int16)((int)(buff[buff_idx]&0xff)|((int)buff[buff_idx+1]<<8));
					ply_km_data[efe_file_cnt][i][2+j*13]=(Int16)((int)(buff[buff_idx+2]&0xff)|((int)buff[buff_idx+3]<<8));
					ply_km_data[efe_file_cnt][i][3+j*13]=(Int16)((int)(buff[buff_idx+4]&0xff)|((int)buff[buff_idx+5]<<8));
					ply_km_data[efe_file_cnt][i][4+j*13]=(Int16)((int)(buff[buff_idx+6]&0xff)|((int)buff[buff_idx+7]<<8));
					ply_km_data[efe_file_cnt][i][5+j*13]=(Int16)((int)(buff[buff_idx+8]&0xff)|((int)buff[buff_idx+9]<<8));
					ply_km_data[efe_file_cnt][i][6+j*13]=(Int16)((int)(buff[buff_idx+10]&0xff)|((int)buff[buff_idx+11]<<8));
					ply_km_data[efe_file_cnt][i][7+j*13]=(sbyte)buff[buff_idx+12];
					ply_km_data[efe_file_cnt][i][8+j*13]=(sbyte)(buff[buff_idx+13]&0xff);
					ply_km_data[efe_file_cnt][i][9+j*13]=(sbyte)(buff[buff_idx+14]&0xff);
					ply_km_data[efe_file_cnt][i][10+j*13]=(sbyte)(buff[buff_idx+15]&0xff);
					ply_km_data[efe_file_cnt][i][11+j*13]=(sbyte)(buff[buff_idx+16]&0xff);
					ply_km_data[efe_file_cnt][i][12+j*13]=(sbyte)(buff[buff_idx+17]&0xff);
					ply_km_data[efe_file_cnt][i][13+j*13]=(sbyte)(buff[buff_idx+18]&0xff);
					buff_idx+=19;
				}
			}
		}
	}

	/// <summary>
	/// Reads resource `file_name` into the shared `any_buff` at offset 0, then parses it into table
	/// index `efe_file_cnt`. Any earlier contents of `any_buff` are overwritten.
	/// </summary>
	private void LoadEffectData(int file_name, int efe_file_cnt)
	{
		int read_size = res_data_read(Globals.GlobalState.game_system.gameLibWork,
			file_name, Globals.GlobalState.game_system.gameLibWork.any_buff, 0);
		// Parsing is skipped when the read returns zero or a negative size, so the tables for this
		// index keep their previous values.
		if(read_size > 0)
		{
			readb_efe_data(Globals.GlobalState.game_system.gameLibWork.any_buff, 0, efe_file_cnt);
		}
	}


	/// <summary>
	/// Releases the loaded tables for file index 0 only, matching `efe_req`, which accepts only
	/// file number 0. Each row count comes from the counts stored by `readb_efe_data`. The null
	/// checks let this run before any load, or twice in a row.
	/// </summary>
	private void efe_buff_reset() {
        for(int i=0;i<1;i++) {
            if(ply_efe_data[i]!=null) {
                
                for(int j=0;j<EPtnDataCnt[i];j++) {
                    ply_efe_data[i][j]=null;
                }
                ply_efe_size[i] = null;
                ply_efe_data[i]=null;
                
            }
            if(ply_rol_data[i]!=null) {
                
                for(int j=0;j<RPtnDataCnt[i];j++) {
                    ply_rol_data[i][j]=null;
                }
                ply_rol_size[i] = null;
                ply_rol_data[i]=null;
                
            }
            if(ply_mov_data[i]!=null) {
                
                for(int j=0;j<MPtnDataCnt[i];j++) {
                    ply_mov_data[i][j]=null;
                }
                ply_mov_size[i] = null;
                ply_mov_data[i]=null;
                
            }
            if(ply_img_data[i]!=null) {
                
                for(int j=0;j<PtnDataCnt[i];j++) {
                    ply_img_data[i][j]=null;
                }
                ply_img_size[i] = null;
                ply_img_data[i]=null;
                
            }
            if(ply_li_data[i]!=null) {
                
                for(int j=0;j<LiPtnDataCnt[i];j++) {
                    ply_li_data[i][j]=null;
                }
                ply_li_size[i] = null;
                ply_li_data[i]=null;
                
            }
            // `ply_lip_data` was allocated with `LiPtnDataCnt` rows, the same count as
            // `ply_li_data`, so that count bounds this loop too.
            if(ply_lip_data[i]!=null) {
                
                for(int j=0;j<LiPtnDataCnt[i];j++) {
                    ply_lip_data[i][j]=null;
                }
                ply_lip_size[i] = null;
                ply_lip_data[i]=null;
                
            }
            if(ply_en_data[i]!=null) {
                
                for(int j=0;j<EnPtnDataCnt[i];j++) {
                    ply_en_data[i][j]=null;
                }
                ply_en_size[i] = null;
                ply_en_data[i]=null;
                
            }
            if(ply_km_data[i]!=null) {
                
                for(int j=0;j<KmPtnDataCnt[i];j++) {
                    ply_km_data[i][j]=null;
                }
                ply_km_size[i] = null;
                ply_km_data[i]=null;
                
            }	
            if(ply_si_data[i]!=null) {
                
                for(int j=0;j<SiPtnDataCnt[i];j++) {
                    ply_si_data[i][j]=null;
                }
                ply_si_size[i] = null;
                ply_si_data[i]=null;
                
            }
            
            ply_cut_no[i]=null;
            ply_img_no[i]=null;
        }
    }


	// 遊びエンドチェック================================
	private int efe_end_check()
	{
	    // Counts how many leading animation indices of the current slot (`now_buff_no`, set by
	    // `efe_control`) have low byte 255, stopping at `KEY_DIR_28`.
	    int wk=0;
	
	    while((((efe_ani_idx[now_buff_no][wk])&0xff)==255))
	    {
	        wk++;
	        if(wk==KEY_DIR_28)
	            break;
	    }
	
	    // Returns 1 when that count is nonzero and reaches the slot's end index. For example, an
	    // end index of 3 with indices 255, 255, 255, 7 gives `wk`=3, so the result is 1. After
	    // `efe_init`, the end index is -1, so any leading 255 ends the effect.
	    if(efe_buff_data_efe_ani_end_idx[now_buff_no]<=wk&&wk!=0)
	        return(1);
	    else
	        return(0);
	}

	// 遊びバッファ初期化=================================
	private void efe_init(int buff_no)
	{
	    // Resets one slot to its free state. It also resets shared drawing values (`oku_flg`,
	    // scale, rotation, alpha, flip, blink flag, `mov`/`rol` scales). Because `efe_req` calls
	    // this, claiming any slot resets those shared values as well.
	    efe_buff_data_efe_no[buff_no]=-1;			// 遊び番号（-1ならバッファ未使用）
	    efe_buff_data_x[buff_no]=0;					// Ｘ座標
	    efe_buff_data_y[buff_no]=0;					// Ｙ座標
	
	    for(int i=0;i<KEY_DIR_28;i++)
	    {
	        efe_ani_cnt[buff_no][i]=0;				// アニメカウント
	        efe_ani_idx[buff_no][i]=0;				// インデックス
	    }
	
	    efe_buff_data_efe_ani_end_idx[buff_no]=-1;		// アニメーション終端インデックス
	    efe_buff_data_wait_cnt[buff_no]=0;				// ウェイトカウント
	    efe_buff_data_end_flg[buff_no]=0;				// 終了フラグ
	    efe_buff_data_ply_speed[buff_no]=1;				// 実行速度（初期値１）
	    efe_buff_data_ply_spd_cnt[buff_no]=0;			// 実行速度カウンタ
	    efe_buff_data_mode[buff_no]=0;					// モード
	    efe_buff_data_efe_file_no[buff_no]=0;			// ファイル番号
	    efe_buff_data_shake_cnt[buff_no]=0;				// 画面シェイクカウント
	    all_efe_time[buff_no]=0;					// 遊びタイム
        oku_flg = 0;								// 大奥判別フラグ
	
	    tenmetu_draw_flg=0;
	    img_scale_level=100;
	    img_kaiten_ang=0;
	    img_alpha_level=0;
	    img_hanten_mode=0;
	
	    efe_mov_ani_scale=4096;				// 拡大縮小レベル（１００％==4096）
	    efe_rol_ani_scale=4096;				// 拡大縮小レベル（１００％==4096）
	}

	// 遊び全初期化=====================================
	private void efe_all_reset(int bmp_st, int cut_st)
	{
	    // Clears all 60 slots and the request bookkeeping. `efe_buff_data_mk_wait` and
	    // `efe_buff_data_flg` are not touched by `efe_init`; `efe_req` assigns them when a slot is
	    // claimed.
	    efe_hen_init(bmp_st, cut_st);					// 遊びバッファ変数初期化
	    
        for(int i=0;i<60;i++)				// デフォルト遊びパス
                    efe_init(i);
	
	    next_control_free = 0;
	    effect_req_cnt = 0;
        efe_req_idx_start = 0;
	}

	// 遊び要求=========================================
	// ファイル番号・遊び番号・ｘ・ｙ・モード・ウエイト・カット№
	private int efe_req(int efe_file_no, int efe_no, int x, int y, int mode, int wait, int pal)
	{
		int	i, idx;
	
		// Only file number 0 is accepted. `efe_no` must be below `efe_num_max` from the last
		// parsed file. Invalid input returns -1 without touching any slot.
		if(efe_file_no<0||efe_file_no>=(1)||efe_no<0||efe_no>=efe_num_max)
		{
		    return(-1);
		}

		// `efe_req_idx_start` applies to this one request only and is then reset to 0. Slots below
		// it are not searched, so a full range above it returns -1 even if lower slots are free.
		idx = efe_req_idx_start;
		efe_req_idx_start = 0;

		// The first free slot (`efe_no` == -1) is claimed and initialized. Its index is returned,
		// for later use with `efe_kill`.
		for(i=idx;i<60;i++)
		{
		    if(efe_buff_data_efe_no[i]==-1)
		    {
		        efe_init(i);
		        efe_buff_data_efe_no[i]=(Int16)efe_no;				// エフェクト番号
		        efe_buff_data_x[i]=(Int16)x;							// Ｘ座標
		        efe_buff_data_y[i]=(Int16)y;							// Ｙ座標
		        efe_buff_data_mode[i]=(sbyte)mode;						// モード
		        efe_buff_data_efe_file_no[i]=(Int16)efe_file_no;
		        efe_buff_data_mk_wait[i]=(sbyte)wait;					// 待ち
		        efe_buff_data_flg[i]=0;
		        effect_req_cnt++;
		        return(i);
		    }
		}
		
		return(-1);
	}

	// 遊び単体終了=====================================
	private void efe_kill(int buff_no)
	{
		// -1 (a failed request) is ignored. The counter is kept from going below zero.
		if(buff_no!=-1)
		{
		    efe_init(buff_no);
		    if(effect_req_cnt>0)
		        effect_req_cnt--;
		}
	}

	// 遊びマーカー処理=================================
	private void efe_control()
	{
		int	i;
		// Processes each slot once per call. Finished slots are freed here, on the pass after
		// their end flag is set.
		now_effect_draw_flg = false;
		efe_chr_draw_flg = false;
		for(i=0;i<60;i++)
		{
		    if(efe_buff_data_efe_no[i]!=-1)
		    {
		        if(efe_buff_data_end_flg[i]==1)
		        {
		            efe_kill(i);
		        }
		        else
		        {
		            // The draw flag is set even while a slot is still counting down its start
		            // delay.
		            now_effect_draw_flg = true;	
		            // `mk_wait` delays the first play. One frame is consumed per call until it
		            // reaches 0.
		            if(efe_buff_data_mk_wait[i]>0)
		                efe_buff_data_mk_wait[i]--;
		            else
		            {
		                // `now_buff_no` must be set before `play_effect`, because `efe_end_check`
		                // and the per-slot arrays are indexed by it. Bit 0 of the slot's flag
		                // selects `oku_flg` for this play.
		                now_buff_no=(sbyte)i;
                        if ((efe_buff_data_flg[i] & 1) != 0)
                            oku_flg = 1;
                        else
                            oku_flg = 0;

                        play_effect(efe_buff_data_efe_no[i],
		                    efe_buff_data_x[i],
		                    efe_buff_data_y[i]);
		
		                // `all_efe_time` counts frames actually played, not waiting frames.
		                all_efe_time[now_buff_no]++;
		            }
		        }
			}
	    }
	}

	// 角度の補正計算
	private Int16 hosei_ang_return(Int16 ang) {
	    // Wraps an angle into 0..359. For example, -30 becomes 330 and 725 becomes 5.
	    while(ang<0)
	        ang+=360;
	
	    while(ang>=360)
	        ang-=360;
	
	    return ang;
	}


}
