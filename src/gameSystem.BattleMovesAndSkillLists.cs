public partial class gameSystem
{
	/// <summary>
	/// Records a move request for character idx, which chr_move_set then plays out one frame per
	/// call. mode 0 means x and y are an absolute screen goal. mode n above 0 makes x and y an
	/// offset from the center of character n-1. time is the frame count, now_time is the starting
	/// frame, and wait is the number of hold frames before the frame counter advances. Every value
	/// is narrowed to short or sbyte as it is stored.
	/// </summary>
	private void chr_move_req(gameSystem.GameLib app, int idx, int x, int y, int mode, int time, int now_time, int wait)
	{
		app.btl_chr_move_req_pos[idx][0] = (short)x;
		app.btl_chr_move_req_pos[idx][1] = (short)y;
		app.btl_chr_move_req_mode[idx][0] = (sbyte)mode;
		app.btl_chr_move_req_mode[idx][1] = (sbyte)time;
		app.btl_chr_move_req_mode[idx][2] = (sbyte)now_time;
		app.btl_chr_move_req_mode[idx][3] = (sbyte)wait;
		// Snapshot the character's current displacement so the interpolation starts from where it
		// stands now rather than from its home center.
		app.btl_chr_keep_move_x[idx] = this.btl_chr_move_x[idx];
		app.btl_chr_keep_move_y[idx] = this.btl_chr_move_y[idx];
	}

	/// <summary>
	/// Advances every pending move by one frame and sets chr_move_flg while anything is moving. A
	/// global btl_move_wait above zero pauses all movement and only counts down. A request is
	/// active while mode[0] is not -1. mode[1] is used as a divisor, so an active request needs a
	/// nonzero frame count.
	/// </summary>
	private void chr_move_set(gameSystem.GameLib app)
	{
		int target;
		int curX = 0;
		int curY = 0;
		int offsetX = 0;
		app.chr_move_flg = false;
		if (app.btl_move_wait <= 0)
		{
			for (int chr = 0; chr < (int)app.btl_chr_max; chr++)
			{
				if (app.btl_chr_move_req_mode[chr][0] != -1)
				{
					offsetX = 0;
					// Only characters below btl_ply_max get the extra horizontal offset from
					// pos_x_get; others use 0.
					if (chr < (int)this.btl_ply_max)
					{
						offsetX = this.pos_x_get(app, chr, 0);
					}
					app.chr_move_flg = true;
					curX = (int)this.ChrCenterX[chr] + offsetX + app.btl_chr_keep_move_x[chr];
					curY = (int)this.ChrCenterY[chr] + app.btl_chr_keep_move_y[chr];
					if ((int)app.btl_chr_move_req_mode[chr][0] == 0)
					{
						// Division happens before multiplication, so steps are truncated. Example:
						// goal 100, current 40, time 8, frame 3 gives 60/8=7, times 3 = 21, plus
						// the kept displacement.
						this.btl_chr_move_x[chr] = (short)((int)((int)app.btl_chr_move_req_pos[chr][0] - curX) / (int)app.btl_chr_move_req_mode[chr][1] * (int)app.btl_chr_move_req_mode[chr][2]);
						this.btl_chr_move_y[chr] = (short)((int)((int)app.btl_chr_move_req_pos[chr][1] - curY) / (int)app.btl_chr_move_req_mode[chr][1] * (int)app.btl_chr_move_req_mode[chr][2]);
						this.btl_chr_move_x[chr] += (short)app.btl_chr_keep_move_x[chr];
						this.btl_chr_move_y[chr] += (short)app.btl_chr_keep_move_y[chr];
						// On the last frame the displacement is set directly from the goal, so
						// truncation in earlier frames never leaves the character short of it.
						if ((int)app.btl_chr_move_req_mode[chr][2] == (int)app.btl_chr_move_req_mode[chr][1])
						{
							this.btl_chr_move_x[chr] = (short)((int)app.btl_chr_move_req_pos[chr][0] - ((int)this.ChrCenterX[chr] + offsetX));
							this.btl_chr_move_y[chr] = (short)((int)app.btl_chr_move_req_pos[chr][1] - (int)this.ChrCenterY[chr]);
						}
					}
					else
					{
						// Relative mode: mode 1 follows character 0, mode 2 follows character 1,
						// and so on.
						target = (int)app.btl_chr_move_req_mode[chr][0] - 1;
						this.btl_chr_move_x[chr] = (short)((int)((int)this.ChrCenterX[target] + offsetX + (int)app.btl_chr_move_req_pos[chr][0] - curX) / (int)app.btl_chr_move_req_mode[chr][1] * (int)app.btl_chr_move_req_mode[chr][2]);
						this.btl_chr_move_y[chr] = (short)((int)((int)this.ChrCenterY[target] + (int)app.btl_chr_move_req_pos[chr][1] - curY) / (int)app.btl_chr_move_req_mode[chr][1] * (int)app.btl_chr_move_req_mode[chr][2]);
						this.btl_chr_move_x[chr] += (short)app.btl_chr_keep_move_x[chr];
						this.btl_chr_move_y[chr] += (short)app.btl_chr_keep_move_y[chr];
						if ((int)app.btl_chr_move_req_mode[chr][2] == (int)app.btl_chr_move_req_mode[chr][1])
						{
							// The mover's offsetX appears on both sides here and cancels, so the
							// final displacement depends only on the two centers and the requested
							// offset.
							this.btl_chr_move_x[chr] = (short)((int)this.ChrCenterX[target] + offsetX + (int)app.btl_chr_move_req_pos[chr][0] - ((int)this.ChrCenterX[chr] + offsetX));
							this.btl_chr_move_y[chr] = (short)((int)this.ChrCenterY[target] + (int)app.btl_chr_move_req_pos[chr][1] - (int)this.ChrCenterY[chr]);
						}
					}
					// While the wait counter is nonzero it is decremented and the frame counter
					// holds, so the same position is recomputed each frame.
					if (app.btl_chr_move_req_mode[chr][3] == 0)
					{
						app.btl_chr_move_req_mode[chr][2] += 1;
						// The request is cleared one call after the snapping frame, when the
						// counter passes the frame count.
						if ((int)app.btl_chr_move_req_mode[chr][2] > (int)app.btl_chr_move_req_mode[chr][1])
						{
							app.btl_chr_move_req_pos[chr][0] = 0;
							app.btl_chr_move_req_pos[chr][1] = 0;
							app.btl_chr_move_req_mode[chr][0] = -1;
							app.btl_chr_move_req_mode[chr][1] = 0;
							app.btl_chr_move_req_mode[chr][2] = 0;
							app.btl_chr_move_req_mode[chr][3] = 0;
							app.btl_chr_ptn_chg_req[chr] = -1;
							// ran_move_mode 1 sets the top bit on the acting character's flag,
							// which btl_chr_ptn_chg_chk watches. Mode 2 queues an 8-frame move
							// relative to the character's own center with zero offset, which ends
							// at zero displacement.
							if ((int)app.ran_move_mode == 1)
							{
								app.btl_chr_flg[(int)this.btl_act_que_tbl[0]] |= -2147483648;
							}
							else if ((int)app.ran_move_mode == 2)
							{
								this.chr_move_req(app, chr, 0, 0, chr + 1, 8, 0, 0);
							}
							if (app.flash_req_flg)
							{
								// A pending flash request is turned into bit 512 of other_flg
								// once, when any move finishes.
								app.other_flg |= 512;
								app.flash_req_flg = false;
							}
							this.chr_mov_tbl_req_chk(app, chr);
						}
					}
					else
					{
						app.btl_chr_move_req_mode[chr][3] -= 1;
					}
				}
			}
		}
		else
		{
			app.chr_move_flg = true;
			app.btl_move_wait -= 1;
		}
	}

	/// <summary>
	/// Updates the pose of each player character each frame. Characters with the top flag bit set
	/// get attack pose 1 until their pose equals base+2 or base+4. At that point the pose is reset,
	/// the bit is cleared and bit 512 of other_flg is raised.
	/// </summary>
	private void btl_chr_ptn_chg_chk(gameSystem.GameLib app)
	{
		for (int chr = 0; chr < (int)this.btl_ply_max; chr++)
		{
			if ((app.btl_chr_flg[chr] & -2147483648) != 0)
			{
				int basePtn = (int)app.btl_chr_ptn[chr];
				int typ = this.get_wep_type(app, app.scr_hensu[269 + chr], 0);
				if ((int)app.btl_chr_ptn_chg[chr] != basePtn + 2 && (int)app.btl_chr_ptn_chg[chr] != basePtn + 4)
				{
					app.btl_chr_ptn_chg[chr] = (short)this.attack_ptn_get(app, chr, 1);
				}
				else
				{
					app.btl_chr_ptn_chg[chr] = -1;
					app.btl_chr_flg[chr] &= 2147483647;
					app.other_flg |= 512;
				}
			}
			else if ((int)app.btl_chr_ptn_chg_req[chr] == 14 && (int)app.btl_chr_move_req_mode[chr][1] > (int)app.btl_chr_move_req_mode[chr][2])
			{
				if (app.scr_hensu[269 + chr] == 3)
				{
					// Value 3 in the character's scr_hensu slot picks the pose from the animation
					// counter halved.
					app.btl_chr_ptn_chg[chr] = (short)this.attack_ptn_get(app, chr, app.ane_btl_ani_cnt >> 1);
				}
				else if (app.scr_hensu[269 + chr] == 2)
				{
					// Remaining frames are time-1-now. Example: time 8, now 5 leaves 2, giving
					// pose 3 here and pose 2 in the default branch. The last frame gives 5 here
					// and 4 in the default branch.
					app.btl_chr_ptn_chg[chr] = (short)this.attack_ptn_get(app, chr, 5 - ((int)app.btl_chr_move_req_mode[chr][1] - 1 - (int)app.btl_chr_move_req_mode[chr][2]));
				}
				else
				{
					app.btl_chr_ptn_chg[chr] = (short)this.attack_ptn_get(app, chr, 4 - ((int)app.btl_chr_move_req_mode[chr][1] - 1 - (int)app.btl_chr_move_req_mode[chr][2]));
				}
			}
		}
	}

	/// <summary>
	/// Fills random-move slot idx (0 to 6) with a point beside character tag and the wait before it
	/// is used. Any other idx changes nothing.
	/// </summary>
	private void rnd_mov_pos_set(gameSystem.GameLib app, int idx, int tag, int wait)
	{
		// The roll is reduced mod 90 and then mod 3, which picks one of three heights.
		int roll = NextRandom(app) % 90;
		// Horizontal offset is half the target width plus 5; a width of 40 gives 25. All three
		// cases use it.
		int offsetX = ((int)app.btl_chr_width[tag] >> 1) + 5;
		int posY = (int)this.ChrCenterY[tag] - ((int)app.btl_chr_height[tag] >> 2);
		if (idx >= 0)
		{
			if (idx < 7)
			{
				if (roll % 3 == 0)
				{
					app.ran_move_tag_pos[idx][0] = (short)((int)this.ChrCenterX[tag] + offsetX);
					app.ran_move_tag_pos[idx][1] = (short)this.ChrCenterY[tag];
				}
				else if (roll % 3 == 1)
				{
					// The second case aims at the target's down_y minus half its height, or at
					// center+16 when the target's area is 14.
					posY = (int)((int)this.btl_chr_down_y[tag] - ((int)app.btl_chr_height[tag] >> 1));
					if ((int)app.btl_chr_area[tag] == 14)
					{
						posY = (int)this.ChrCenterY[tag] + 16;
					}
					app.ran_move_tag_pos[idx][0] = (short)((int)this.ChrCenterX[tag] + offsetX);
					app.ran_move_tag_pos[idx][1] = (short)posY;
				}
				else
				{
					app.ran_move_tag_pos[idx][0] = (short)((int)this.ChrCenterX[tag] + offsetX);
					app.ran_move_tag_pos[idx][1] = (short)posY;
				}
				app.ran_move_wait[idx] = (sbyte)wait;
				return;
			}
		}
	}

	/// <summary>
	/// Consumes the random-move slots in order starting at ran_move_tag_tbl_idx, sending the acting
	/// character to each one. It runs only in ran_move_mode 2 or when no move is active. Mode 2
	/// does not wait, so a new request replaces a move in progress.
	/// </summary>
	private void rnd_mov_chk(gameSystem.GameLib app)
	{
		int time = 1;
		int chr = (int)this.btl_act_que_tbl[0];
		if ((int)app.ran_move_tag_tbl_idx != -1 && (int)app.ran_move_tag_tbl_idx < 7)
		{
			if ((int)app.ran_move_mode == 2 || !app.chr_move_flg)
			{
				// An x of -1 marks an empty slot.
				if ((int)app.ran_move_tag_pos[(int)app.ran_move_tag_tbl_idx][0] != -1)
				{
					if ((int)app.ran_move_wait[(int)app.ran_move_tag_tbl_idx] <= 0)
					{
						// A one-frame absolute move: chr_move_set keeps the old displacement on
						// the first call and snaps to the point on the second.
						this.chr_move_req(app, chr, (int)app.ran_move_tag_pos[(int)app.ran_move_tag_tbl_idx][0], (int)app.ran_move_tag_pos[(int)app.ran_move_tag_tbl_idx][1], 0, time, 0, 0);
						app.ran_move_tag_pos[(int)app.ran_move_tag_tbl_idx][0] = -1;
						app.ran_move_tag_pos[(int)app.ran_move_tag_tbl_idx][1] = -1;
						// The index goes to -1 after the seventh slot or when the next slot is
						// empty, which ends the sequence.
						if ((int)(app.ran_move_tag_tbl_idx + 1) >= 7 || (int)app.ran_move_tag_pos[(int)(app.ran_move_tag_tbl_idx + 1)][0] == -1)
						{
							app.ran_move_tag_tbl_idx = -1;
						}
						else
						{
							app.ran_move_tag_tbl_idx += 1;
						}
					}
					else
					{
						app.ran_move_wait[(int)app.ran_move_tag_tbl_idx] -= 1;
					}
				}
			}
		}
	}

	/// <summary>
	/// Caps the value at 999999. Outside mode 1, a zero or negative value becomes 1; for example -5
	/// gives 1 in mode 0 and stays -5 in mode 1.
	/// </summary>
	private int damage_counter_stop(gameSystem.GameLib app, int damage, int mode)
	{
		if (damage > 999999)
		{
			damage = 999999;
		}
		if (mode != 1 && damage <= 0)
		{
			damage = 1;
		}
		return damage;
	}

	/// <summary>
	/// Draws a window with one centered line naming the target of the current choice. The label
	/// starts as the ally word, or the enemy word in phase 7, and area words are appended to it.
	/// </summary>
	private void skill_target_name_draw(gameSystem.GameLib app)
	{
		int centerX = gameSystem.game_disp_width / 2;
		int posY = 339;
		int offset = 0;
		posY -= offset;
		this.window_draw(app, 80, 332 - offset, gameSystem.game_disp_width - 160, 38, 128);
		this.__setColor(app, 16777215);
		string label;
		if (gameSystem.japan)
		{
			label = "味方";
		}
		else
		{
			label = "Ally ";
		}
		if ((int)app.btl_pha == 7)
		{
			if (gameSystem.japan)
			{
				label = "敵";
			}
			else
			{
				label = "Enemy ";
			}
		}
		// With btl_com_dat 3 and none of the first mask's bits set, the second mask decides
		// between a whole-side label and a single name. If the first mask has a bit set, control
		// falls through to the skill_data_tbl range checks below.
		if ((int)app.btl_com_dat == 3 && (this.item_effect_no_tbl[(int)app.have_item_list[(int)app.itemIdx]][1] & 4195328) == 0)
		{
			if ((this.item_effect_no_tbl[(int)app.have_item_list[(int)app.itemIdx]][1] & 1075380480) != 0)
			{
				if (gameSystem.japan)
				{
					label += "全体";
				}
				else
				{
					label += "All";
				}
				this.drawString_sub(app, label, centerX, posY, 1);
			}
			else if ((int)app.btl_pha == 6)
			{
				this.drawString_sub(app, gameSystem.ply_name_tbl[(int)app.scr_hensu[269 + app.selUse]], centerX, posY, 1);
			}
			else
			{
				this.drawString_sub(app, this.emy_name_get(app, (int)(app.selUse + this.btl_ply_max)), centerX, posY, 1);
			}
		}
		else if ((int)app.btl_com_dat == 1)
		{
			// For btl_com_dat 1, weapons 91 and 115 give a whole-side label and 97 and 142 a
			// column label. Anything else names the single selected target.
			if (CheckChrWeapon(app, (int)this.btl_act_que_tbl[0], 91) != 0 || CheckChrWeapon(app, (int)this.btl_act_que_tbl[0], 115) != 0)
			{
				if (gameSystem.japan)
				{
					label += "全体";
				}
				else
				{
					label += "All";
				}
				this.drawString_sub(app, label, centerX, posY, 1);
			}
			else if (CheckChrWeapon(app, (int)this.btl_act_que_tbl[0], 97) != 0 || CheckChrWeapon(app, (int)this.btl_act_que_tbl[0], 142) != 0)
			{
				if (gameSystem.japan)
				{
					label += "縦列";
				}
				else
				{
					label += "Column";
				}
				this.drawString_sub(app, label, centerX, posY, 1);
			}
			else if ((int)app.btl_pha == 6)
			{
				this.drawString_sub(app, gameSystem.ply_name_tbl[(int)app.scr_hensu[269 + app.selUse]], centerX, posY, 1);
			}
			else
			{
				this.drawString_sub(app, this.emy_name_get(app, (int)(app.selUse + this.btl_ply_max)), centerX, posY, 1);
			}
		}
		else if ((int)this.skill_data_tbl[(int)app.skillIdxSta][3] == 0 || (int)this.skill_data_tbl[(int)app.skillIdxSta][3] == 4)
		{
			if ((int)app.btl_pha == 6)
			{
				this.drawString_sub(app, gameSystem.ply_name_tbl[(int)app.scr_hensu[269 + app.selUse]], centerX, posY, 1);
			}
			else if ((int)app.btl_chr_area[(int)this.btl_ply_max] == 12 || (int)app.btl_chr_area[(int)this.btl_ply_max] == 13)
			{
				this.drawString_sub(app, this.emy_name_get(app, (int)(0 + this.btl_ply_max)), centerX, posY, 1);
			}
			else
			{
				this.drawString_sub(app, this.emy_name_get(app, (int)(app.selUse + this.btl_ply_max)), centerX, posY, 1);
			}
		}
		else if ((int)this.skill_data_tbl[(int)app.skillIdxSta][3] == 11 || (int)this.skill_data_tbl[(int)app.skillIdxSta][3] == 12)
		{
			if (gameSystem.japan)
			{
				label += "全体";
			}
			else
			{
				label += "All";
			}
			this.drawString_sub(app, label, centerX, posY, 1);
		}
		else if ((int)this.skill_data_tbl[(int)app.skillIdxSta][3] == 13 || (int)this.skill_data_tbl[(int)app.skillIdxSta][3] == 14)
		{
			if (gameSystem.japan)
			{
				this.drawString_sub(app, "敵味方全体", centerX, posY, 1);
			}
			else
			{
				this.drawString_sub(app, "All Enemies/All Allies", centerX, posY, 1);
			}
		}
		else if ((int)this.skill_data_tbl[(int)app.skillIdxSta][3] == 3 || (int)this.skill_data_tbl[(int)app.skillIdxSta][3] == 5)
		{
			if (gameSystem.japan)
			{
				label += "前列";
			}
			else
			{
				label += "Vanguard";
			}
			this.drawString_sub(app, label, centerX, posY, 1);
		}
		else if ((int)this.skill_data_tbl[(int)app.skillIdxSta][3] == 10)
		{
			if (gameSystem.japan)
			{
				label += "後列";
			}
			else
			{
				label += "Rearguard";
			}
			this.drawString_sub(app, label, centerX, posY, 1);
		}
		else if ((int)this.skill_data_tbl[(int)app.skillIdxSta][3] == 8 || (int)this.skill_data_tbl[(int)app.skillIdxSta][3] == 9)
		{
			if (gameSystem.japan)
			{
				label += "縦列";
			}
			else
			{
				label += "Column";
			}
			this.drawString_sub(app, label, centerX, posY, 1);
		}
		else if ((int)this.skill_data_tbl[(int)app.skillIdxSta][3] == 6)
		{
			if (gameSystem.japan)
			{
				label += "横列";
			}
			else
			{
				label += "Row";
			}
			this.drawString_sub(app, label, centerX, posY, 1);
		}
	}

	/// <summary>
	/// Splits the absolute value of dam into up to six digits, least significant first, for
	/// btl_kazu_ani_draw. It returns the digit count, which is 0 for 0. Only the low six digits of
	/// larger values are kept, and entries past the count are left as they were.
	/// </summary>
	private int damage_bunkai_set(gameSystem.GameLib app, int idx, int dam)
	{
		if (dam < 0)
		{
			dam *= -1;
		}
		int digitCount = 0;
		while (dam != 0)
		{
			if (digitCount >= 6)
			{
				break;
			}
			int digit = dam % 10;
			dam /= 10;
			app.btl_dam_moji[idx][digitCount][0] = (sbyte)digit;
			app.btl_dam_moji[idx][digitCount][1] = 0;
			// The ones digit starts at step 1 with no delay. Each higher digit starts at step 0
			// with a delay of its position minus one. Example: 305 stores 5,0,3 with delays 0,0,1.
			app.btl_dam_moji[idx][digitCount][2] = (sbyte)(digitCount - 1);
			if (digitCount == 0)
			{
				app.btl_dam_moji[idx][digitCount][1] = 1;
				app.btl_dam_moji[idx][digitCount][2] = 0;
			}
			digitCount++;
		}
		return digitCount;
	}

	/// <summary>
	/// Counts decimal digits of the absolute value, with a minimum of 1; 0 gives 1 and -4500 gives
	/// 4.
	/// </summary>
	private int kazu_keta_get(gameSystem.GameLib app, int num)
	{
		int digits = 0;
		if (num < 0)
		{
			num *= -1;
		}
		while (num != 0)
		{
			num /= 10;
			digits++;
		}
		if (digits == 0)
		{
			digits = 1;
		}
		return digits;
	}

	/// <summary>
	/// Draws a number stored by damage_bunkai_set and advances its animation by one frame per call.
	/// Each digit rises by riseTbl[step] and stops at step 7, where the rise is 0.
	/// </summary>
	private void btl_kazu_ani_draw(gameSystem.GameLib app, int idx, int psX, int psY, int keta, int col, int img_no)
	{
		int digitIdx = 0;
		int bounceY = 0;
		int bounceStep = 1;
		int[] digitWidth = new int[]
		{
			11,
			11
		};
		int stepX = digitWidth[img_no];
		sbyte[] riseTbl = new sbyte[]
		{
			12,
			15,
			8,
			0,
			3,
			0,
			0,
			0
		};
		int[][] ptnBaseTbl = new int[][]
		{
			new int[]
			{
				80,
				90,
				100,
				110
			},
			new int[]
			{
				80,
				90,
				100,
				110
			}
		};
		// Moves the start right by half the total width so the number is centered on psX; 3 digits
		// give +11. Digits are then drawn right to left, 11 pixels apart.
		psX += 11 * (keta - 1) >> 1;
		do
		{
			if ((int)app.btl_dam_moji[idx][digitIdx][1] == 0)
			{
				// Digits still at step 0 are drawn lower each time: 0, 1, 3, 7 pixels, because the
				// increment doubles.
				this.draw_ptn(app, ptnBaseTbl[img_no][col] + (int)app.btl_dam_moji[idx][digitIdx][0], psX - 5, psY - (int)riseTbl[(int)app.btl_dam_moji[idx][digitIdx][1]] + bounceY);
				bounceY += bounceStep;
				bounceStep += bounceStep;
			}
			else
			{
				this.draw_ptn(app, ptnBaseTbl[img_no][col] + (int)app.btl_dam_moji[idx][digitIdx][0], psX - 5, psY - (int)riseTbl[(int)app.btl_dam_moji[idx][digitIdx][1]]);
			}
			// A digit advances only once its delay has run out; otherwise the delay counts down.
			if ((int)app.btl_dam_moji[idx][digitIdx][1] < 7 && (int)app.btl_dam_moji[idx][digitIdx][1] != -1 && (int)app.btl_dam_moji[idx][digitIdx][2] <= 0)
			{
				app.btl_dam_moji[idx][digitIdx][1] += 1;
			}
			if ((int)app.btl_dam_moji[idx][digitIdx][2] > 0)
			{
				app.btl_dam_moji[idx][digitIdx][2] -= 1;
			}
			psX -= stepX;
			// With keta 0 the loop still draws one digit; it never draws more than six.
			if (keta != 0)
			{
				keta--;
			}
			digitIdx++;
			if (digitIdx == 6)
			{
				break;
			}
		}
		while (keta != 0);
	}

	/// <summary>
	/// Mode 0 copies the 20 values of monster row tag into row idx; other modes do nothing.
	/// </summary>
	private void monster_data_copy(gameSystem.GameLib app, int idx, int tag, int mode)
	{
		if (mode == 0)
		{
			for (int i = 0; i < 20; i++)
			{
				app.monster_dat_tbl[idx][i] = app.monster_dat_tbl[tag][i];
			}
		}
	}

	/// <summary>
	/// Areas 6 to 11 map through area_emy_idx_tbl, so area 8 reads entry 2. Lower areas that are
	/// also below btl_ply_max return themselves, and everything else gives btl_ply_max.
	/// </summary>
	private int area_emy_idx_get(gameSystem.GameLib app, int area)
	{
		if (area >= 6 && area < 12)
		{
			return (int)app.area_emy_idx_tbl[area - 6];
		}
		if (area < 6 && area < (int)this.btl_ply_max)
		{
			return area;
		}
		return (int)this.btl_ply_max;
	}

	/// <summary>
	/// Returns 1 for areas below 6. From 6 up, it returns 1 only when the table entry is not -1.
	/// </summary>
	private int area_chr_chk(gameSystem.GameLib app, int area)
	{
		int result = 0;
		if (area >= 6)
		{
			if ((int)app.area_emy_idx_tbl[area - 6] != -1)
			{
				result = 1;
			}
			return result;
		}
		return 1;
	}

	/// <summary>
	/// Starts the normal attack effect on tag_idx and returns the effect_request result. Players
	/// get an effect chosen from weapon type, or -1 when their scr_hensu slot from 330 is negative,
	/// with atk_btl_wait as the wait. Others always get effect 8 with wait 2.
	/// </summary>
	private int btl_nor_atk_efe_set(gameSystem.GameLib app, int use_idx, int tag_idx)
	{
		int effectIdx = -1;
		if (use_idx < (int)this.btl_ply_max)
		{
			int type = -1;
			if (app.scr_hensu[330 + app.scr_hensu[269 + use_idx]] >= 0)
			{
				type = this.get_wep_type(app, app.scr_hensu[269 + use_idx], 0);
			}
			effectIdx = this.effect_request(this.get_btl_atk_efe_no(app, use_idx, type, 0, 1), 0, 0, tag_idx, app.atk_btl_wait);
		}
		else
		{
			effectIdx = this.effect_request(8, 0, 0, tag_idx, 2);
		}
		return effectIdx;
	}

	/// <summary>
	/// Clears all 20 damage sound counters and the active count.
	/// </summary>
	private void dam_sound_reset(gameSystem.GameLib app)
	{
		for (int i = 0; i < 20; i++)
		{
			this.req_dam_sound[i] = -1;
		}
		app.snd_set_idx_max = 0;
	}

	/// <summary>
	/// Counts each active slot down once per call. The sound plays when a counter is found at 0,
	/// then the counter drops to -1. Example: 2 plays on the third call. When no slot is active,
	/// the active count resets to 0.
	/// </summary>
	private void dam_sound_set(gameSystem.GameLib app)
	{
		int active = 0;
		for (int i = 0; i < (int)app.snd_set_idx_max; i++)
		{
			if (this.req_dam_sound[i] >= 0)
			{
				if (this.req_dam_sound[i] == 0)
				{
					this.snd_req_sub(app, 15, 1);
				}
				this.req_dam_sound[i] -= 1;
				active = 1;
			}
		}
		if (active == 0)
		{
			app.snd_set_idx_max = 0;
		}
	}

	/// <summary>
	/// Brings character idx back to life and puts it back in the action order. With dat above 0, HP
	/// is that percentage of max; max 4000 and dat 25 give 1000. Otherwise HP is 12000, capped at
	/// max.
	/// </summary>
	private void revival_set(gameSystem.GameLib app, int idx, int dat)
	{
		if (dat > 0)
		{
			app.btl_chr_hp[idx] = app.btl_chr_hp_max[idx] * dat / 100;
		}
		else
		{
			app.btl_chr_hp[idx] = 12000;
			if (app.btl_chr_hp[idx] > app.btl_chr_hp_max[idx])
			{
				app.btl_chr_hp[idx] = app.btl_chr_hp_max[idx];
			}
		}
		app.btl_chr_hp_write[idx] = app.btl_chr_hp[idx];
		app.btl_chr_flg[idx] = 0;
		// Keeps only the second-flag bits in this mask; all first flags and the status value are
		// cleared.
		app.btl_chr_flg2[idx] &= 322966530;
		app.btl_chr_stat[idx] = 0;
		app.btl_act_que_time_cnt[idx] = app.btl_act_stn_time * 20;
		app.btl_chr_death -= 1;
		// After the death count drops, idx fills the queue slot just past the living ones. For
		// example, 8 characters with 3 dead going to 2 uses slot 5.
		this.btl_act_que_tbl[(int)(app.btl_chr_max - app.btl_chr_death - 1)] = (short)idx;
		app.btl_chr_vector[idx] = 0;
		if (idx < (int)this.btl_ply_max)
		{
			int chrNo = app.scr_hensu[269 + idx];
			// Players also write HP back to the pair of scr_hensu values from 278 + 2 × character
			// number.
			this.sint_set(app, app.scr_hensu, 278 + (chrNo << 1), app.btl_chr_hp[idx]);
			app.btl_ply_death -= 1;
			// While the count is nonzero, accessory 231 gives para_all_up_set or else 260 gives
			// four stat_add_set calls. The count drops by one even when neither accessory is worn.
			if ((int)app.h_rerays_orb_cnt[idx] != 0)
			{
				if (this.ace_soubi_chk(app, idx, 231) != 0)
				{
					this.para_all_up_set(app, idx, 20, 2);
				}
				else if (this.ace_soubi_chk(app, idx, 260) != 0)
				{
					this.stat_add_set(app, chrNo, 2, 1, 1);
					this.stat_add_set(app, chrNo, 3, 1, 1);
					this.stat_add_set(app, chrNo, 4, 1, 1);
					this.stat_add_set(app, chrNo, 5, 1, 1);
				}
				app.h_rerays_orb_cnt[idx] -= 1;
			}
		}
		else
		{
			app.btl_mst_max += 1;
			app.btl_chr_death_turn[idx - (int)this.btl_ply_max] = 0;
			app.btl_mst_zoku[idx - (int)this.btl_ply_max] = (sbyte)app.monster_dat_tbl[idx - (int)this.btl_ply_max][12];
			// Enemies count toward forward_cnt at position 0 and back_cnt otherwise.
			if ((int)this.btl_chr_pos[idx] == 0)
			{
				app.forward_cnt += 1;
			}
			else
			{
				app.back_cnt += 1;
			}
		}
		this.jskill_chk(app, idx);
	}

	/// <summary>
	/// Returns 1 when the skill cannot be used and 0 when it can. The SP cost from
	/// ace_shouhi_sp_get is checked in every mode. Mode 1 adds one situational rule: only the first
	/// matching rule in the else-if chain applies.
	/// </summary>
	private int skill_use_chk(gameSystem.GameLib app, int chr, int skill_no, int sp, int mode)
	{
		int result = 0;
		if (result == 0)
		{
			int value;
			if (mode == 1)
			{
				value = this.ace_shouhi_sp_get(app, this.btl_narabi_idx_get(app, chr), (int)this.skill_data_tbl[skill_no][0], skill_no);
				if (sp < value)
				{
					result = 1;
				}
				if ((int)this.skill_data_tbl[skill_no][3] == 10)
				{
					value = (int)this.btl_ply_max;
					// Range 10 needs a living enemy at position 1 or of size 4. The scan starts at
					// the first enemy index.
					while (value < (int)app.btl_chr_max && (((int)this.btl_chr_pos[value] != 1 && (int)app.btl_chr_size[value] != 4) || (int)app.btl_chr_hp[value] <= 0))
					{
						value++;
					}
					if (value == (int)app.btl_chr_max)
					{
						result = 1;
					}
				}
				else if ((int)this.skill_data_tbl[skill_no][11] == -7)
				{
					if ((int)app.btl_chr_hp[this.btl_narabi_idx_get(app, 0)] <= 0)
					{
						result = 1;
					}
				}
				else if ((int)this.skill_data_tbl[skill_no][8] == 36)
				{
					if ((int)app.btl_chr_hp[this.btl_narabi_idx_get(app, 1)] <= 0)
					{
						result = 1;
					}
				}
				else if ((int)this.skill_data_tbl[skill_no][11] == -6)
				{
					if (this.living_chr_get(app, 0) == 1)
					{
						result = 1;
					}
				}
				else if (app.scr_flg[87] != 0 && app.scr_hensu[19] + 3 * app.scr_hensu[18] == 11)
				{
					if (skill_no == 92 && app.tougijyo_kyoutuu_chk[(int)this.btl_act_que_tbl[0]][0])
					{
						result = 1;
					}
					else if (skill_no == 93 && app.tougijyo_kyoutuu_chk[(int)this.btl_act_que_tbl[0]][1])
					{
						result = 1;
					}
					else if (app.tougijyo_skl_use_chk[skill_no])
					{
						result = 1;
					}
				}
			}
			else
			{
				value = this.ace_shouhi_sp_get(app, this.btl_narabi_idx_get(app, chr), (int)this.skill_data_tbl[skill_no][0], skill_no);
				if (sp < value)
				{
					result = 1;
				}
			}
			// In mode 0, only skills whose type value is 9 or 11 pass after the SP check.
			if (result == 0 && mode == 0)
			{
				if ((int)this.skill_data_tbl[skill_no][2] != 9)
				{
					if ((int)this.skill_data_tbl[skill_no][2] != 11)
					{
						result = 1;
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Rebuilds have_item_list as skill numbers for character chr, whose owned skills are bits
	/// skillNo+1 of the eight scr_hensu values from 368 + 8 × chr. A negative chr leaves the list
	/// empty.
	/// </summary>
	private void use_skill_list_set(gameSystem.GameLib app, int zoku, int chr, int mode)
	{
		int skillNo;
		int first;
		int last;
		// Modes below 3 scan skills 0 to 91; higher modes scan the character's own block of 23.
		if (mode < 3)
		{
			first = 0;
			last = 92;
		}
		else
		{
			first = chr * 23;
			last = first + 23;
		}
		app.have_item_list_max = 0;
		if (chr >= 0)
		{
			for (skillNo = first; skillNo < last; skillNo++)
			{
				if (mode < 3)
				{
					if (this.sint_bit_get(app, app.scr_hensu, 368 + chr * 8, 8, skillNo + 1) != 0)
					{
						// Mode 2 also drops skills whose type value is 11 or more.
						if (mode < 2 || (int)this.skill_data_tbl[skillNo][2] < 11)
						{
							app.have_item_list[app.have_item_list_max++] = (short)skillNo;
						}
					}
				}
				else if (mode == 3)
				{
					if (this.sint_bit_get(app, app.scr_hensu, 368 + chr * 8, 8, skillNo + 1) != 0)
					{
						app.have_item_list[app.have_item_list_max++] = (short)skillNo;
					}
					else
					{
						// Mode 3 keeps a -1 placeholder for each skill not owned, so each skill
						// keeps its position in the list.
						app.have_item_list[app.have_item_list_max++] = -1;
					}
				}
				else if (this.sint_bit_get(app, app.scr_hensu, 368 + chr * 8, 8, skillNo + 1) != 0 && (this.sint_bit_get(app, app.scr_hensu, 400, 8, skillNo + 1) == 0 || app.scr_hensu[689 + (app.scr_hensu[330 + chr] - 52)] / 50 <= skillNo - chr * 23))
				{
					app.have_item_list[app.have_item_list_max++] = (short)skillNo;
				}
			}
			// In battle, accessories 212 and 213 append skills 92 and 93 after the scanned ones.
			if (app.battle_flg)
			{
				if (this.ace_soubi_chk(app, this.btl_narabi_idx_get(app, chr), 212) != 0)
				{
					app.have_item_list[app.have_item_list_max++] = 92;
				}
				if (this.ace_soubi_chk(app, this.btl_narabi_idx_get(app, chr), 213) != 0)
				{
					app.have_item_list[app.have_item_list_max++] = 93;
				}
			}
		}
	}
}
