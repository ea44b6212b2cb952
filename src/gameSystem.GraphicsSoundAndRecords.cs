public partial class gameSystem
{
	/// <summary>
	/// Fills one triangle in a single flat color. The three x,y pairs are read from point[0..5],
	/// and only col[0] is used. deg and col_cnt are not read. blend_mode 1 lowers alpha to 128/255,
	/// blend_mode 2 switches to additive blending, and any other value keeps normal blending with
	/// alpha SYS_KEY_BUTTON_ON/255.
	/// </summary>
	private void drawTriangle_col(int[] point, int point_cnt, int deg, int[] col, int col_cnt, int blend_mode)
	{
		int alpha = gameSystem.SYS_KEY_BUTTON_ON;
		int blend = Globals.Def.SPR_BLEND_NORMAL;
		if (this.draw_pos_bai_flg != 0)
		{
			for (int i = 0; i < point_cnt; i++)
			{
				// The doubling is done in place, so the caller's point array keeps the doubled
				// coordinates after the call returns.
				point[i] *= 2;
			}
		}
		if (blend_mode == 1)
		{
			alpha = 128;
		}
		else if (blend_mode == 2)
		{
			blend = Globals.Def.SPR_BLEND_ADD;
		}
		// Red is taken from the byte shifted down by KEY_DIR_3, green from bits 8-15 and blue from
		// the low byte. Each is divided by 255 into the 0..1 range, so a low byte of 255 gives
		// blue 1.0.
		UnityEngine.Color color = new UnityEngine.Color((float)(col[0] >> gameSystem.KEY_DIR_3 & 255) / 255f, (float)(col[0] >> 8 & 255) / 255f, (float)(col[0] & 255) / 255f, (float)alpha / 255f);
		this.fillTriangle(point[0], point[1], point[2], point[3], point[4], point[5], blend, color, color, color);
	}
	private void setColor(int r, int g, int b, int a)
	{
		// Packs the three channels in the layout drawTriangle_col unpacks, after masking each to
		// 0-255. The a argument is dropped.
		this.setColor((r & 255) << gameSystem.KEY_DIR_3 | (g & 255) << 8 | (b & 255));
	}
	public long currentTimeMillis()
	{
		// Gives elapsed milliseconds since the player started, not wall-clock time. The float
		// seconds are scaled by 1000 and then truncated.
		return (long)(UnityEngine.Time.realtimeSinceStartup * 1000f);
	}
	/// <summary>
	/// Keeps a two-deep font-size history so that size -1 can return to an earlier size. Outside
	/// Japanese mode, 18, 22 and 26 are replaced by KEY_DIR_3, KEY_DIR_7 and KEY_DIR_11, and every
	/// other size shrinks by 2, so 20 becomes 18. fno is not used.
	/// </summary>
	private void setFont(int fno, int size)
	{
		if (size == -1)
		{
			// Restoring does not update the history, so two restores in a row both return the same
			// size.
			size = this.more_old_font_size;
		}
		else
		{
			if (!gameSystem.japan)
			{
				switch (size)
				{
				case 18:
					size = gameSystem.KEY_DIR_3;
					break;
				case 22:
					size = gameSystem.KEY_DIR_7;
					break;
				case 26:
					size = gameSystem.KEY_DIR_11;
					break;
				default:
					size -= 2;
					break;
				}
			}
			// The size that was current before this call moves into more_old_font_size. A later
			// setFont(..., -1) therefore reverts to it, not to the size just set.
			this.more_old_font_size = this.old_font_size;
			this.old_font_size = size;
		}
		this.set_font_type2(size);
	}
	private void _setSoftLabel(gameSystem.GameLib app, int mode, string msg)
	{
		// Mode 0 fills slot 0, and any other mode fills slot 1. The message is stored, then
		// compared with the 51 soft-key labels of the current language. The index of the first
		// exact match goes into c_menu_return. If no label matches, c_menu_return keeps its
		// earlier value.
		if (mode == 0)
		{
			app.soft_label[0] = msg;
			for (int i = 0; i < 51; i++)
			{
				string label;
				if (gameSystem.japan)
				{
					label = gameSystem.sftKeyTbl[i];
				}
				else
				{
					label = gameSystem.e_sftKeyTbl[i];
				}
				if (msg == label)
				{
					app.c_menu_return[0] = (sbyte)i;
					break;
				}
			}
		}
		else
		{
			app.soft_label[1] = msg;
			for (int j = 0; j < 51; j++)
			{
				string label2;
				if (gameSystem.japan)
				{
					label2 = gameSystem.sftKeyTbl[j];
				}
				else
				{
					label2 = gameSystem.e_sftKeyTbl[j];
				}
				if (msg == label2)
				{
					app.c_menu_return[1] = (sbyte)j;
					break;
				}
			}
		}
	}
	private void snd_req_sub(gameSystem.GameLib app, int no, int ch)
	{
		// A request plays only when sys_save[1] is nonzero and sys_save[7] is zero. Otherwise it
		// is dropped, not queued.
		if (app.sys_save[1] != 0 && app.sys_save[7] == 0)
		{
			Slb.SoundDriver.se_req(no, ch);
		}
	}
	public void fillRectRGB(int sx, int sy, int szx, int szy, int col, int pri, int buff_mode)
	{
		// Coordinates are doubled before the 2D offset is added, so sys_2d_ofs_x/y are in final
		// screen units and are never doubled. Every drawing wrapper below follows this order.
		if (this.draw_pos_bai_flg != 0)
		{
			sx *= 2;
			sy *= 2;
			szx *= 2;
			szy *= 2;
		}
		sx += this.sys_2d_ofs_x;
		sy += this.sys_2d_ofs_y;
		if (this.alpha_mode == 1)
		{
			// The low 24 bits of col carry the RGB value, and the byte above shift KEY_DIR_11
			// carries the alpha. alpha_mode 1 selects additive blending. pri and buff_mode are
			// ignored.
			this.fillRect_halfRGB(sx, sy, szx, szy, col & 16777215, col >> gameSystem.KEY_DIR_11 & 255, Globals.Def.SPR_BLEND_ADD);
		}
		else
		{
			this.fillRect_halfRGB(sx, sy, szx, szy, col & 16777215, col >> gameSystem.KEY_DIR_11 & 255, Globals.Def.SPR_BLEND_NORMAL);
		}
	}
	private void fillRectGradationRGB(int sx, int sy, int szx, int szy, int rgb0, int rgb1, int alpha0, int alpha1, int vec)
	{
		if (this.draw_pos_bai_flg != 0)
		{
			sx *= 2;
			sy *= 2;
			szx *= 2;
			szy *= 2;
		}
		sx += this.sys_2d_ofs_x;
		sy += this.sys_2d_ofs_y;
		// The start and end colors and alphas pass through unchanged. Only the blend mode depends
		// on alpha_mode, as in fillRectRGB.
		if (this.alpha_mode == 1)
		{
			this.fill_gradation(sx, sy, szx, szy, rgb0, rgb1, alpha0, alpha1, Globals.Def.SPR_BLEND_ADD, vec);
		}
		else
		{
			this.fill_gradation(sx, sy, szx, szy, rgb0, rgb1, alpha0, alpha1, Globals.Def.SPR_BLEND_NORMAL, vec);
		}
	}
	private void java_string_field_get(string field_name, int static_flg, string data)
	{
	}
	private void snd_stop(gameSystem.GameLib app, int ch)
	{
		// Stops channel ch without checking the sound settings that gate snd_req_sub.
		Slb.SoundDriver.se_stop(ch);
	}
	private void bgm_req(gameSystem.GameLib app, int no)
	{
		if (app.sys_save[1] != 0 && app.sys_save[7] == 0)
		{
			Slb.SoundDriver.bgm_req(no);
		}
		// bgm_no is recorded even when the settings suppress playback.
		app.bgm_no = no;
	}
	private void _drawString(string str, int x, int y)
	{
		if (this.draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
		}
		x += this.sys_2d_ofs_x;
		y += this.sys_2d_ofs_y;
		this.drawString(str, x, y);
	}
	private void drawStringCenter(string str, int x, int y)
	{
		if (this.draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
		}
		x += this.sys_2d_ofs_x;
		y += this.sys_2d_ofs_y;
		this._drawStringCenter(str, x, y);
	}
	private void str_canvas_flush()
	{
	}
	/// <summary>
	/// A xorshift generator whose four state words live on app. Each call advances the shared
	/// state, so every caller that draws numbers shifts the sequence for all the others. If all
	/// four words are zero, t and srnd_w stay zero and every result is 0.
	/// </summary>
	private int NextRandom(gameSystem.GameLib app)
	{
		long t = app.srnd_x ^ app.srnd_x << 11;
		app.srnd_x = app.srnd_y;
		app.srnd_y = app.srnd_z;
		app.srnd_z = app.srnd_w;
		app.srnd_w ^= app.srnd_w >> gameSystem.KEY_DIR_6;
		app.srnd_w ^= t ^ t >> 8;
		// Masking keeps the low 31 bits, so the result is never negative.
		return (int)(app.srnd_w & 2147483647L);
	}
	private void bgm_stop(gameSystem.GameLib app)
	{
		// Stops sound channel 0 and marks no track as requested by setting bgm_no to -1.
		Slb.SoundDriver.se_stop(0);
		app.bgm_no = -1;
	}
	private int get_str_width(string str)
	{
		return this.str_getWidth(str);
	}
	private int get_sqrt(gameSystem.GameLib app, long r)
	{
		// app is not used. The call forwards to the single-argument overload.
		return this.get_sqrt(r);
	}
	/// <summary>
	/// Copies size bytes from sbuf[sofs] to dbuf[dofs] without bounds checks. Out-of-range indexes
	/// throw IndexOutOfRangeException partway through, after the earlier bytes have already been
	/// written.
	/// </summary>
	private void data_move_byte2byte(sbyte[] dbuf, sbyte[] sbuf, int dofs, int sofs, int size)
	{
		int dst = dofs;
		for (int i = sofs; i < sofs + size; i++)
		{
			dbuf[dst++] = sbuf[i];
		}
	}
	/// <summary>
	/// Writes each short as two bytes, low byte first, so bbuf needs 2*size bytes from bofs. For
	/// example, 0x1234 becomes 0x34 followed by 0x12.
	/// </summary>
	private void data_move_short2byte(sbyte[] bbuf, short[] sbuf, int bofs, int sofs, int size)
	{
		int dst = bofs;
		for (int i = sofs; i < sofs + size; i++)
		{
			bbuf[dst++] = (sbyte)(sbuf[i] & 255);
			bbuf[dst++] = (sbyte)(sbuf[i] >> 8 & 255);
		}
	}
	private void data_move_byte2short(short[] sbuf, sbyte[] bbuf, int sofs, int bofs, int size)
	{
		int src = bofs;
		for (int i = sofs; i < sofs + size; i++)
		{
			// C# evaluates operands left to right, so the first src++ reads the low byte. The
			// second byte is scaled by SYS_KEY_BUTTON_ON. Each short uses two bytes of bbuf.
			sbuf[i] = (short)(((int)bbuf[src++] & 255) + ((int)bbuf[src++] & 255) * gameSystem.SYS_KEY_BUTTON_ON);
		}
	}
	/// <summary>
	/// Writes the first len bytes of data to mem_path + "savedataN", making up to five attempts. It
	/// returns len on success and -1 after five failures. FileMode.OpenOrCreate does not truncate,
	/// so bytes past len from an earlier, longer save stay in the file.
	/// </summary>
	private int setRecord(gameSystem.GameLib app, int num, sbyte[] data, int len)
	{
		System.IO.FileStream fileStream = null;
		byte[] buffer = new byte[len];
		string path = string.Format("savedata{0}", num);
		// BlockCopy works here because sbyte and byte are both one-byte primitives. The bit
		// patterns are copied unchanged.
		System.Buffer.BlockCopy(data, 0, buffer, 0, len);
		int retry = 0;
		while (retry < 5)
		{
			int failed = 0;
			try
			{
				fileStream = new System.IO.FileStream(this.mem_path + path, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Write);
				fileStream.Write(buffer, 0, len);
			}
			catch (System.Exception)
			{
				failed = 1;
			}
			finally
			{
				// A failure while closing also counts as a failed attempt, so the whole write is
				// repeated.
				try
				{
					if (fileStream != null)
					{
						fileStream.Close();
						fileStream.Dispose();
					}
				}
				catch (System.Exception)
				{
					failed = 1;
				}
			}
			if (failed == 0)
			{
				break;
			}
			retry++;
		}
		if (retry >= 5)
		{
			return -1;
		}
		return len;
	}
	/// <summary>
	/// Reads the whole savedataN file into a temporary buffer, with up to five attempts. It then
	/// copies min(len, file length) bytes into data and returns that count. For example, a 100-byte
	/// file read with len 256 copies and returns 100. A missing file makes FileMode.Open throw on
	/// every attempt, giving -1.
	/// </summary>
	private int getRecord(gameSystem.GameLib app, int num, sbyte[] data, int len)
	{
		System.IO.FileStream fileStream = null;
		byte[] fileData = null;
		string path = string.Format("savedata{0}", num);
		int retry = 0;
		while (retry < 5)
		{
			int failed = 0;
			try
			{
				fileStream = new System.IO.FileStream(this.mem_path + path, System.IO.FileMode.Open, System.IO.FileAccess.Read);
				int remaining = (int)fileStream.Length;
				if (fileData != null)
				{
					fileData = null;
				}
				fileData = new byte[remaining];
				int offset = 0;
				while (remaining > 0)
				{
					// Read may return fewer bytes than requested, so the loop keeps reading until
					// the whole file length has been read.
					int read = fileStream.Read(fileData, offset, remaining);
					offset += read;
					remaining -= read;
				}
			}
			catch (System.Exception)
			{
				failed = 1;
			}
			finally
			{
				if (fileStream != null)
				{
					fileStream.Close();
					fileStream.Dispose();
				}
			}
			if (failed == 0)
			{
				break;
			}
			retry++;
		}
		if (retry >= 5)
		{
			return -1;
		}
		if (len > fileData.Length)
		{
			len = fileData.Length;
		}
		System.Buffer.BlockCopy(fileData, 0, data, 0, len);
		return len;
	}
	private int java_get_bar_data(gameSystem.GameLib app, int name, sbyte[] buff, int pack, int ofs)
	{
		return 0;
	}
	/// <summary>
	/// Position doubling and source-rectangle doubling are controlled by separate flags. The 2D
	/// offset is added only when mode is nonzero, and tex_idx -1 draws nothing.
	/// </summary>
	private void drawAtPointMapBuff_Write_id(int tex_idx, int x, int y, int wx, int wy, int szx, int szy, int mode)
	{
		if (this.draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
		}
		if (this.draw_cut_bai_flg != 0)
		{
			wx *= 2;
			wy *= 2;
			szx *= 2;
			szy *= 2;
		}
		if (mode != 0)
		{
			x += this.sys_2d_ofs_x;
			y += this.sys_2d_ofs_y;
		}
		if (tex_idx != -1)
		{
			this.drawImage(tex_idx, x, y, wx, wy, szx, szy, 1f, 1f, 0f, 0, 0, new UnityEngine.Color(1f, 1f, 1f, 1f), 0, 0);
		}
	}
	private void _drawRect(int x, int y, int sx, int sy)
	{
		if (this.draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
			sx *= 2;
			sy *= 2;
		}
		x += this.sys_2d_ofs_x;
		y += this.sys_2d_ofs_y;
		this.drawRect(x, y, sx, sy);
	}
	/// <summary>
	/// An all_img entry of -1 marks an empty slot, so freeing an empty slot does nothing. This lets
	/// the loaders call Iimage_free unconditionally. Slots loaded from PNG (img_load_type 1) are
	/// released through deleteTexture2. The slot is reset and GSYS.res_unload_req_flg is raised.
	/// </summary>
	private void Iimage_free(int num)
	{
		if (this.all_img[num] != -1)
		{
			if (this.img_load_type[num] == 1)
			{
				this.deleteTexture2(this.all_img[num]);
			}
			else
			{
				this.deleteTexture(this.all_img[num]);
			}
			this.all_img[num] = -1;
			this.img_load_type[num] = 0;
			GSYS.res_unload_req_flg = 1;
		}
	}
	private void spr_req_font_set(int no)
	{
	}
	private void set_tex_pofs(float _pofs)
	{
		this.pofs = _pofs;
	}
	private void tex_req_start(int num)
	{
	}
	private void tex_req_end()
	{
	}
	private void java_image_ptn_set_sub(gameSystem.GameLib app, int name, int imgIdx, short[] ptnTbl, int ptnIdx, int num, int pal, int pat_cnt, int cen_flg)
	{
	}
	/// <summary>
	/// Replaces slot imgIdx with a texture built from the first size bytes of buf and returns the
	/// handle. img_load_type stays 0 because Iimage_free cleared it.
	/// </summary>
	private int java_image_set(sbyte[] buf, int imgIdx, int size)
	{
		this.Iimage_free(imgIdx);
		byte[] bytes = new byte[size];
		System.Buffer.BlockCopy(buf, 0, bytes, 0, size);
		this.all_img[imgIdx] = this.makeTexture(imgIdx, bytes, 1);
		return this.all_img[imgIdx];
	}
	private int Iget_image_width(int no)
	{
		// -1 is treated as having no texture, and its width is 0.
		if (no != -1)
		{
			return this.tex_getWidth(no);
		}
		return 0;
	}
	private int Iget_image_height(int no)
	{
		if (no != -1)
		{
			return this.tex_getHeight(no);
		}
		return 0;
	}
	/// <summary>
	/// no is a texture handle, and -1 skips drawing. cutx -1 means the whole texture. Its width and
	/// height are read before cut doubling, so they are doubled too when draw_cut_bai_flg is set.
	/// Zoom values are percentages, so 150 draws at 1.5 scale. turn, pri and the doubled cenx/ceny
	/// are not passed on.
	/// </summary>
	private void SprReq(int no, int x, int y, int cutx, int cuty, int sizex, int sizey, int cenx, int ceny, int zoomx, int zoomy, int turn, int pri, int flg)
	{
		if (this.draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
		}
		x += this.sys_2d_ofs_x;
		y += this.sys_2d_ofs_y;
		if (no != -1)
		{
			if (cutx == -1)
			{
				cutx = 0;
				cuty = 0;
				sizex = this.tex_getWidth(no);
				sizey = this.tex_getHeight(no);
			}
			if (this.draw_cut_bai_flg != 0)
			{
				cutx *= 2;
				cuty *= 2;
				sizex *= 2;
				sizey *= 2;
				cenx *= 2;
				ceny *= 2;
			}
			this.drawImage(no, x, y, cutx, cuty, sizex, sizey, (float)zoomx / 100f, (float)zoomy / 100f, 0f, 0, 0, new UnityEngine.Color(1f, 1f, 1f, 1f), 0, (int)this.sprite_hanten_flg);
		}
	}
	/// <summary>
	/// Like SprReq, but it also rotates by turn around the center of the cut rectangle and applies
	/// tinting, chosen by the first branch that matches below.
	/// </summary>
	private void SprReqSub(int no, int x, int y, int cutx, int cuty, int sizex, int sizey, int cenx, int ceny, int zoomx, int zoomy, int turn, int pri, int flg, int alpha, int rgb_alpha)
	{
		if (this.draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
		}
		x += this.sys_2d_ofs_x;
		y += this.sys_2d_ofs_y;
		if (no != -1)
		{
			if (cutx == -1)
			{
				cutx = 0;
				cuty = 0;
				sizex = this.tex_getWidth(no);
				sizey = this.tex_getHeight(no);
			}
			if (this.draw_cut_bai_flg != 0)
			{
				cutx *= 2;
				cuty *= 2;
				sizex *= 2;
				sizey *= 2;
				cenx *= 2;
				ceny *= 2;
			}
			float a = 1f;
			float baseLevel = 1f;
			float b = baseLevel;
			float g = baseLevel;
			float r = baseLevel;
			// alpha other than 100 sets the opacity (50 gives 0.5), and flg is kept as given. At
			// full alpha, flg 4096 becomes KEY_DIR_3. flg 8192 with rgb_alpha 100 darkens RGB to
			// 0.3. Any other rgb_alpha scales RGB, so 60 gives 0.6. Otherwise flg is cleared to 0.
			if (alpha != 100)
			{
				a = (float)alpha / 100f;
			}
			else if (flg == 4096)
			{
				flg = gameSystem.KEY_DIR_3;
			}
			else if (flg == 8192 || rgb_alpha != 100)
			{
				if (rgb_alpha == 100)
				{
					float dark = 0.3f;
					b = dark;
					g = dark;
					r = dark;
				}
				else
				{
					float level = (float)rgb_alpha / 100f;
					b = level;
					g = level;
					r = level;
				}
			}
			else
			{
				flg = 0;
			}
			// The pivot is half the possibly doubled cut size. cenx and ceny are not used.
			this.drawImage(no, x, y, cutx, cuty, sizex, sizey, (float)zoomx / 100f, (float)zoomy / 100f, (float)turn, sizex / 2, sizey / 2, new UnityEngine.Color(r, g, b, a), flg, (int)this.sprite_hanten_flg);
		}
	}
	/// <summary>
	/// Same as SprReqSub, except zoomx/zoomy are scale factors passed straight through (1.0 is
	/// natural size), not percentages.
	/// </summary>
	private void SprReqSubF(int no, int x, int y, int cutx, int cuty, int sizex, int sizey, int cenx, int ceny, float zoomx, float zoomy, int turn, int pri, int flg, int alpha, int rgb_alpha)
	{
		if (this.draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
		}
		x += this.sys_2d_ofs_x;
		y += this.sys_2d_ofs_y;
		if (no != -1)
		{
			if (cutx == -1)
			{
				cutx = 0;
				cuty = 0;
				sizex = this.tex_getWidth(no);
				sizey = this.tex_getHeight(no);
			}
			if (this.draw_cut_bai_flg != 0)
			{
				cutx *= 2;
				cuty *= 2;
				sizex *= 2;
				sizey *= 2;
				cenx *= 2;
				ceny *= 2;
			}
			float a = 1f;
			float baseLevel = 1f;
			float b = baseLevel;
			float g = baseLevel;
			float r = baseLevel;
			if (alpha != 100)
			{
				a = (float)alpha / 100f;
			}
			else if (flg == 4096)
			{
				flg = gameSystem.KEY_DIR_3;
			}
			else if (flg == 8192 || rgb_alpha != 100)
			{
				if (rgb_alpha == 100)
				{
					float dark = 0.3f;
					b = dark;
					g = dark;
					r = dark;
				}
				else
				{
					float level = (float)rgb_alpha / 100f;
					b = level;
					g = level;
					r = level;
				}
			}
			else
			{
				flg = 0;
			}
			this.drawImage(no, x, y, cutx, cuty, sizex, sizey, zoomx, zoomy, (float)turn, sizex / 2, sizey / 2, new UnityEngine.Color(r, g, b, a), flg, (int)this.sprite_hanten_flg);
		}
	}
	/// <summary>
	/// num is an all_img slot index, not a texture handle. An empty slot draws nothing.
	/// </summary>
	private void IdrawImageNumCut(int num, int x, int y, int px, int py, int sx, int sy)
	{
		if (this.draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
		}
		if (this.draw_cut_bai_flg != 0)
		{
			px *= 2;
			py *= 2;
			sx *= 2;
			sy *= 2;
		}
		x += this.sys_2d_ofs_x;
		y += this.sys_2d_ofs_y;
		if (this.all_img[num] != -1)
		{
			this.drawImage(this.all_img[num], x, y, px, py, sx, sy, 1f, 1f, 0f, 0, 0, new UnityEngine.Color(1f, 1f, 1f, 1f), 0, (int)this.sprite_hanten_flg);
		}
	}
	/// <summary>
	/// Loads an image file into slot imgIdx and registers its patterns. When pal is not 128, the
	/// bytes of palette file "set_" + (KEY_DIR_0 + pal), padded to three digits, overwrite fileData
	/// from offset KEY_DIR_28 before the texture is built. Any exception is caught and discarded,
	/// leaving whatever the slot held at that point.
	/// </summary>
	private void java_image_ptn_set_file(gameSystem.GameLib app, string file, int imgIdx, short[] ptnTbl, int ptnIdx, int pal, int cen_flg)
	{
		int centerIdx = app.cut_cen_idx;
		try
		{
			this.Iimage_free(imgIdx);
			int fileSize;
			byte[] fileData = sysFile.fread_buff(file, out fileSize);
			if (fileData != null)
			{
				if (pal != 128)
				{
					string path = string.Format("set_{0:D3}", gameSystem.KEY_DIR_0 + pal);
					byte[] palette = sysFile.fread(path);
					if (palette != null)
					{
						for (int i = 0; i < palette.Length; i++)
						{
							fileData[gameSystem.KEY_DIR_28 + i] = palette[i];
						}
					}
				}
				this.all_img[imgIdx] = this.makeTexture(imgIdx, fileData, 1);
				// Each pattern occupies four shorts of all_ptn (cut x, y, width, height, as
				// draw_ptn_sub2 reads them), and all_idx maps the pattern to its image slot. Only
				// the starting ptnIdx is checked against 719.
				if (this.all_img[imgIdx] != -1 && ptnTbl != null && ptnIdx != -1 && ptnIdx < 719)
				{
					int idxPos = ptnIdx;
					int ptnPos = ptnIdx * 4;
					// The final table entry is not read. With 9 entries, cen_flg 0 and ptnIdx 10,
					// patterns 10 and 11 point at imgIdx and fill all_ptn[40..47].
					int count = ptnTbl.Length - 1;
					for (int j = 0; j < count; j++)
					{
						if (cen_flg != 0)
						{
							// With cen_flg set, each pattern takes six entries. The first four go
							// to all_ptn, and the last two are halved into efe_tex_center starting
							// at app.cut_cen_idx. cut_cen_idx itself is not advanced.
							if (j % 6 == 0)
							{
								app.all_idx[idxPos++] = (sbyte)imgIdx;
							}
							if (j % 6 < 4)
							{
								app.all_ptn[ptnPos++] = ptnTbl[j];
							}
							else
							{
								this.efe_tex_center[centerIdx++] = (short)((int)ptnTbl[j] / 2);
							}
						}
						else
						{
							if (j % 4 == 0)
							{
								app.all_idx[idxPos++] = (sbyte)imgIdx;
							}
							app.all_ptn[ptnPos++] = ptnTbl[j];
						}
					}
				}
			}
		}
		catch (System.Exception)
		{
		}
	}
	/// <summary>
	/// PNG counterpart of java_image_ptn_set_file, without palette patching. It reads every table
	/// entry, and it sets img_load_type to 1 so that Iimage_free later releases the texture through
	/// deleteTexture2.
	/// </summary>
	private void java_image_ptn_set_file_png(gameSystem.GameLib app, string file, int imgIdx, short[] ptnTbl, int ptnIdx, int pal, int cen_flg)
	{
		int centerIdx = app.cut_cen_idx;
		try
		{
			this.Iimage_free(imgIdx);
			this.all_img[imgIdx] = this.makeTexture_png(imgIdx, file, 1);
			this.img_load_type[imgIdx] = 1;
			if (this.all_img[imgIdx] != -1 && ptnTbl != null && ptnIdx != -1 && ptnIdx < 719)
			{
				int idxPos = ptnIdx;
				int ptnPos = ptnIdx * 4;
				int count = ptnTbl.Length;
				for (int i = 0; i < count; i++)
				{
					if (cen_flg != 0)
					{
						if (i % 6 == 0)
						{
							app.all_idx[idxPos++] = (sbyte)imgIdx;
						}
						if (i % 6 < 4)
						{
							app.all_ptn[ptnPos++] = ptnTbl[i];
						}
						else
						{
							this.efe_tex_center[centerIdx++] = (short)((int)ptnTbl[i] / 2);
						}
					}
					else
					{
						if (i % 4 == 0)
						{
							app.all_idx[idxPos++] = (sbyte)imgIdx;
						}
						app.all_ptn[ptnPos++] = ptnTbl[i];
					}
				}
			}
		}
		catch (System.Exception)
		{
		}
	}
	private void vib_set()
	{
		this.gameLibWork.vib_cnt = 1;
	}
	private bool drawAtPointMapBuff_Write_id_init()
	{
		return true;
	}
	private void drawAtPointMapBuff_Write_id_end()
	{
	}
	private void set_glLight(int mode)
	{
	}
	private string StrKeta(gameSystem.GameLib app, string str, int keta)
	{
		// A keta of 10 or more means pad on the right, with width keta % 10. Otherwise the string
		// is padded on the left. For example, ("ab", 14) gives "ab  " and ("ab", 4) gives "  ab".
		// Longer strings are returned unchanged.
		int padRight = 0;
		if (keta >= 10)
		{
			padRight = 1;
			keta %= 10;
		}
		for (int i = str.Length; i < keta; i++)
		{
			if (padRight != 0)
			{
				str += " ";
			}
			else
			{
				str = " " + str;
			}
		}
		return str;
	}
	/// <summary>
	/// Formats num to a fixed width, using the same keta convention as StrKeta. For right
	/// alignment, it adds num_keta_tbl[keta] to the value, converts it to text and drops the first
	/// character, keeping it only when keta is 0. A negative number gives up one width position to
	/// a leading "-".
	/// </summary>
	private string NumKeta(gameSystem.GameLib app, int num, int keta)
	{
		int leftAlign = 0;
		if (keta >= 10)
		{
			leftAlign = 1;
			keta %= 10;
		}
		string text;
		if (leftAlign == 0)
		{
			if (num < 0)
			{
				num *= -1;
				keta--;
				text = string.Empty + (num + gameSystem.num_keta_tbl[keta]);
				text = "-" + text.Substring(1);
			}
			else
			{
				text = string.Empty + (num + gameSystem.num_keta_tbl[keta]);
				if (keta != 0)
				{
					text = text.Substring(1);
				}
			}
		}
		else
		{
			if (num < 0)
			{
				keta--;
			}
			// For left alignment, the text is nums followed by num, starting at index 9 - keta.
			text = this.nums + num;
			text = text.Substring(9 - keta);
		}
		return text;
	}
	private void key_make(gameSystem.GameLib app)
	{
	}
	/// <summary>
	/// pri and buff_mode are ignored. After scaling and offsetting, it forwards to the
	/// three-argument drawString.
	/// </summary>
	private void drawString(string str, int x, int y, int pri, int buff_mode)
	{
		if (this.draw_pos_bai_flg != 0)
		{
			x *= 2;
			y *= 2;
		}
		x += this.sys_2d_ofs_x;
		y += this.sys_2d_ofs_y;
		this.drawString(str, x, y);
	}
	/// <summary>
	/// Outside Japanese mode, the file name from texture_tbl gets an "e" prefix. The texture goes
	/// to slot 47 + idx, and its handle is stored in sys_tex_font[idx].
	/// </summary>
	public void image_set_tblE(int idx)
	{
		string text;
		if (gameSystem.japan)
		{
			text = this.texture_tbl[idx];
		}
		else
		{
			text = "e";
			text += this.texture_tbl[idx];
		}
		this.image_set_file(idx, text);
	}
	public void image_set_tbl(int idx)
	{
		this.image_set_file(idx, this.texture_tbl[idx]);
	}
	public void image_set_file(int idx, string fname)
	{
		this.sys_tex_font[idx] = this.makeTexture(47 + idx, fname, 1);
	}
	private void app_image_load()
	{
		// Loads texture_tbl entries 0-6 into sys_tex_font, without the language prefix.
		for (int i = 0; i < 7; i++)
		{
			this.image_set_tbl(i);
		}
	}
	private int FontReqE(int idx)
	{
		string fname;
		if (gameSystem.japan)
		{
			fname = this.texture_tbl[idx];
		}
		else
		{
			fname = "e";
			fname += this.texture_tbl[idx];
		}
		return this.FontReqFile(idx, fname);
	}
	private int FontReq(int idx)
	{
		return this.FontReqFile(idx, this.texture_tbl[idx]);
	}
	/// <summary>
	/// Uses the first TextureTable slot from 47 to 197 that is null. It returns -1 without loading
	/// if all are taken, and otherwise returns makeTexture's handle.
	/// </summary>
	private int FontReqFile(int idx, string fname)
	{
		int texNo = -1;
		int i;
		for (i = 47; i < 198; i++)
		{
			if (TextureTable[i] == null)
			{
				break;
			}
		}
		if (i < 198)
		{
			texNo = this.makeTexture(i, fname, 1);
		}
		return texNo;
	}
	private void FontFree(int no)
	{
		this.deleteTexture(no);
	}
	/// <summary>
	/// Draws a vertical three-color gradation as horizontal bands. The band height is
	/// ceil((height/2) / dankai), so col1 ramps to col2 over dankai bands, then col2 to col3 over
	/// the next dankai bands. dankai must be at least 1. For example, height 100 with dankai 5
	/// gives bands of 10 rows each, and the ramp reaches col3 near the bottom.
	/// </summary>
	private void fillRectGraY(gameSystem.GameLib app, int x1, int y1, int x2, int y2, int col1, int col2, int col3, int dankai)
	{
		int half = (y2 - y1 + 1) / 2;
		if (half < 1)
		{
			half = 1;
		}
		int band = (half + (dankai - 1)) / dankai;
		if (band < 1)
		{
			band = 1;
		}
		int[][] cols = new int[4][];
		for (int j = 0; j < 4; j++)
		{
			cols[j] = new int[3];
		}
		cols[0][0] = (col1 & 255);
		cols[0][1] = (col1 >> 8 & 255);
		cols[0][2] = (col1 >> gameSystem.KEY_DIR_3 & 255);
		cols[1][0] = (col2 & 255);
		cols[1][1] = (col2 >> 8 & 255);
		cols[1][2] = (col2 >> gameSystem.KEY_DIR_3 & 255);
		// cols[3] duplicates col3, so once seg stops at 2 the step is zero and the remaining bands
		// stay col3.
		cols[3][0] = (cols[2][0] = col3 & 255);
		cols[3][1] = (cols[2][1] = col3 >> 8 & 255);
		cols[3][2] = (cols[2][2] = col3 >> gameSystem.KEY_DIR_3 & 255);
		int seg = 0;
		int[] step = new int[4];
		step[0] = (cols[seg + 1][0] - cols[seg][0]) / dankai;
		step[1] = (cols[seg + 1][1] - cols[seg][1]) / dankai;
		step[3] = (step[2] = (cols[seg + 1][2] - cols[seg][2]) / dankai);
		int cnt = 0;
		while (y1 < y2)
		{
			int col = cols[seg][0] | cols[seg][1] << 8 | cols[seg][2] << gameSystem.KEY_DIR_3;
			// The last band is clipped to y2, and y2 itself is not filled. All bands are queued
			// with request_si_data and closed by a single request_end after the loop.
			int end = y1 + band;
			if (end > y2)
			{
				end = y2;
			}
			this.request_si_data(x2 - x1, end - y1, col, x1, y1, 1);
			// Integer steps can fall short of the target, and the clamps keep each channel from
			// passing it. Only cols[seg] is advanced, so the next segment starts exactly at the
			// untouched target color.
			cols[seg][0] = cols[seg][0] + step[0];
			if (step[0] < 0)
			{
				if (cols[seg][0] < cols[seg + 1][0])
				{
					cols[seg][0] = cols[seg + 1][0];
				}
			}
			else if (cols[seg][0] > cols[seg + 1][0])
			{
				cols[seg][0] = cols[seg + 1][0];
			}
			cols[seg][1] = cols[seg][1] + step[1];
			if (step[1] < 0)
			{
				if (cols[seg][1] < cols[seg + 1][1])
				{
					cols[seg][1] = cols[seg + 1][1];
				}
			}
			else if (cols[seg][1] > cols[seg + 1][1])
			{
				cols[seg][1] = cols[seg + 1][1];
			}
			cols[seg][2] = cols[seg][2] + step[2];
			if (step[2] < 0)
			{
				if (cols[seg][2] < cols[seg + 1][2])
				{
					cols[seg][2] = cols[seg + 1][2];
				}
			}
			else if (cols[seg][2] > cols[seg + 1][2])
			{
				cols[seg][2] = cols[seg + 1][2];
			}
			y1 += band;
			cnt++;
			if (cnt >= dankai)
			{
				cnt = 0;
				seg++;
				if (seg > 2)
				{
					seg = 2;
				}
				step[0] = (cols[seg + 1][0] - cols[seg][0]) / dankai;
				step[1] = (cols[seg + 1][1] - cols[seg][1]) / dankai;
				step[2] = (cols[seg + 1][2] - cols[seg][2]) / dankai;
			}
		}
		this.request_end();
	}
	/// <summary>
	/// Horizontal version of fillRectGraY, with vertical bands whose width is derived from half of
	/// x2 - x1. The ramp and clamping are the same.
	/// </summary>
	private void fillRectGraX(gameSystem.GameLib app, int x1, int y1, int x2, int y2, int col1, int col2, int col3, int dankai)
	{
		int half = (x2 - x1 + 1) / 2;
		if (half < 1)
		{
			half = 1;
		}
		int band = (half + (dankai - 1)) / dankai;
		if (band < 1)
		{
			band = 1;
		}
		int[][] cols = new int[4][];
		for (int j = 0; j < 4; j++)
		{
			cols[j] = new int[3];
		}
		cols[0][0] = (col1 & 255);
		cols[0][1] = (col1 >> 8 & 255);
		cols[0][2] = (col1 >> gameSystem.KEY_DIR_3 & 255);
		cols[1][0] = (col2 & 255);
		cols[1][1] = (col2 >> 8 & 255);
		cols[1][2] = (col2 >> gameSystem.KEY_DIR_3 & 255);
		cols[3][0] = (cols[2][0] = col3 & 255);
		cols[3][1] = (cols[2][1] = col3 >> 8 & 255);
		cols[3][2] = (cols[2][2] = col3 >> gameSystem.KEY_DIR_3 & 255);
		int seg = 0;
		int[] step = new int[4];
		step[0] = (cols[seg + 1][0] - cols[seg][0]) / dankai;
		step[1] = (cols[seg + 1][1] - cols[seg][1]) / dankai;
		step[3] = (step[2] = (cols[seg + 1][2] - cols[seg][2]) / dankai);
		int cnt = 0;
		while (x1 < x2)
		{
			int col = cols[seg][0] | cols[seg][1] << 8 | cols[seg][2] << gameSystem.KEY_DIR_3;
			int end = x1 + band;
			if (end > x2)
			{
				end = x2;
			}
			this.request_si_data(end - x1, y2 - y1, col, x1, y1, 1);
			cols[seg][0] = cols[seg][0] + step[0];
			if (step[0] < 0)
			{
				if (cols[seg][0] < cols[seg + 1][0])
				{
					cols[seg][0] = cols[seg + 1][0];
				}
			}
			else if (cols[seg][0] > cols[seg + 1][0])
			{
				cols[seg][0] = cols[seg + 1][0];
			}
			cols[seg][1] = cols[seg][1] + step[1];
			if (step[1] < 0)
			{
				if (cols[seg][1] < cols[seg + 1][1])
				{
					cols[seg][1] = cols[seg + 1][1];
				}
			}
			else if (cols[seg][1] > cols[seg + 1][1])
			{
				cols[seg][1] = cols[seg + 1][1];
			}
			cols[seg][2] = cols[seg][2] + step[2];
			if (step[2] < 0)
			{
				if (cols[seg][2] < cols[seg + 1][2])
				{
					cols[seg][2] = cols[seg + 1][2];
				}
			}
			else if (cols[seg][2] > cols[seg + 1][2])
			{
				cols[seg][2] = cols[seg + 1][2];
			}
			x1 += band;
			cnt++;
			if (cnt >= dankai)
			{
				cnt = 0;
				seg++;
				if (seg > 2)
				{
					seg = 2;
				}
				step[0] = (cols[seg + 1][0] - cols[seg][0]) / dankai;
				step[1] = (cols[seg + 1][1] - cols[seg][1]) / dankai;
				step[2] = (cols[seg + 1][2] - cols[seg][2]) / dankai;
			}
		}
		this.request_end();
	}
	/// <summary>
	/// alpha_flg 1 sets the alpha to KEY_DIR_ANA_ALL. alpha_flg 2 sets flg 4096, which SprReqSub
	/// turns into KEY_DIR_3 at full alpha. size is used as both zoom percentages, and z is ignored.
	/// </summary>
	private void drawTex3D_old(gameSystem.GameLib _p_app, int img_idx, int x, int y, int z, int alpha_flg, int size, int ang, int hanten, int pri)
	{
		int alpha = 100;
		int flg = 0;
		if (alpha_flg == 1)
		{
			alpha = gameSystem.KEY_DIR_ANA_ALL;
		}
		if (alpha_flg == 2)
		{
			flg = 4096;
		}
		// Mirroring is switched on only for this draw and cleared to 0 afterwards.
		if (hanten != 0)
		{
			this.sprite_hanten_flg = 1;
		}
		this.draw_ptn_sub2(_p_app, img_idx, x, y, size, size, flg, alpha, 100, 0, 0, 0, 0, ang, pri);
		if (hanten != 0)
		{
			this.sprite_hanten_flg = 0;
		}
	}
	private void draw_ptn_sub2(gameSystem.GameLib _p_app, int ptn, int x, int y, int zoomx, int zoomy, int flg, int alpha, int rgb_alpha, int ofx, int ofy, int ofw, int ofh, int deg, int pri)
	{
		// all_idx[ptn] gives the image slot, and all_ptn[ptn*4..ptn*4+3] gives the cut rectangle.
		// ofx, ofy, ofw and ofh are added to that rectangle. For example, pattern 10 reads
		// all_ptn[40..43]. An empty slot draws nothing.
		int imgNo = (int)_p_app.all_idx[ptn];
		if (this.all_img[imgNo] != -1)
		{
			int ptnPos = ptn * 4;
			int scale = 1;
			int cutx = (int)_p_app.all_ptn[ptnPos] + ofx;
			int cuty = (int)_p_app.all_ptn[ptnPos + 1] + ofy;
			int sizex = (int)_p_app.all_ptn[ptnPos + 2] + ofw;
			int sizey = (int)_p_app.all_ptn[ptnPos + 3] + ofh;
			this.SprReqSub(this.all_img[imgNo], x, y, cutx, cuty, sizex, sizey, 0, 0, zoomx * scale, zoomy * scale, deg, pri, flg, alpha, rgb_alpha);
		}
	}
	private void draw_ptn_sub2F(gameSystem.GameLib _p_app, int ptn, int x, int y, float zoomx, float zoomy, int flg, int alpha, int rgb_alpha, int ofx, int ofy, int ofw, int ofh, int deg, int pri)
	{
		// Float-zoom counterpart of draw_ptn_sub2, with zoom passed as a scale factor.
		int imgNo = (int)_p_app.all_idx[ptn];
		if (this.all_img[imgNo] != -1)
		{
			int ptnPos = ptn * 4;
			int cutx = (int)_p_app.all_ptn[ptnPos] + ofx;
			int cuty = (int)_p_app.all_ptn[ptnPos + 1] + ofy;
			int sizex = (int)_p_app.all_ptn[ptnPos + 2] + ofw;
			int sizey = (int)_p_app.all_ptn[ptnPos + 3] + ofh;
			this.SprReqSubF(this.all_img[imgNo], x, y, cutx, cuty, sizex, sizey, 0, 0, zoomx, zoomy, deg, pri, flg, alpha, rgb_alpha);
		}
	}
	private void fillRectHalfAng(int x, int y, int z, int wh, int ht, int color, int ang)
	{
		// alpha_mode 0 maps to mode 1 and alpha_mode 1 to mode 2. Any other alpha_mode maps to
		// mode 3.
		if (this.alpha_mode == 0)
		{
			this.fillRectPolyAng(x, y, z, wh, ht, color, 1, ang);
		}
		else if (this.alpha_mode == 1)
		{
			this.fillRectPolyAng(x, y, z, wh, ht, color, 2, ang);
		}
		else
		{
			this.fillRectPolyAng(x, y, z, wh, ht, color, 3, ang);
		}
	}
	private void drawRectHalf(int x, int y, int z, int w, int h, int color, int ang)
	{
		// Always passes mode 1, whatever alpha_mode is.
		this.drawRectPolyAng(x, y, z, w, h, color, 1, ang);
	}
}
