using System.Linq;

/// <summary>
/// Battle, monster, skill, item and equipment state and tables of gameSystem. Tables that no
/// line fills hold zeros in the shape their readers index, unless the code states a value.
/// </summary>
public partial class gameSystem
{
    // Combatants: slots 0..9, party first (btl_ply_max of them), then enemies.
    public short btl_ply_max;
    public short[] btl_act_que_tbl = new short[10];
    public sbyte[] btl_chr_pos = new sbyte[10];
    public short[] btl_chr_down_x = new short[10];
    public short[] btl_chr_down_y = new short[10];
    public short[] btl_chr_top_y = new short[10];
    public short[] btl_chr_move_x = new short[10];
    public short[] btl_chr_move_y = new short[10];
    public short[] btl_chr_move_x2 = new short[10];
    public short[] btl_chr_move_y2 = new short[10];
    public int btl_scr_ofs_spd;
    public int btl_scr_ofs_x_sub;
    public bool atk_hit_draw_flg;
    public bool back_shake;
    public int tag_typ_flg;
    // Hit-sound waits, KEY_DIR_7 (20) slots; -1 is idle.
    public sbyte[] req_dam_sound = new sbyte[20];
    // Centre of each battle area: 0..13 by area, then blocks of 7 from 14, 21, 28, 35 and 42 for
    // enemy sizes 1, 2, 3, 4 and 6.
    public short[][] btl_chr_cen_pos_tbl = Enumerable.Range(0, 49).Select(i => new short[2]).ToArray();
    // Shadow (x, y, width) of the 52 party patterns from 452 on.
    public short[][] btl_kage_data_tbl = Enumerable.Range(0, 52).Select(i => new short[3]).ToArray();
    public short[] fuyuu_pos_ofs = new short[8];

    // Party members 0..3. bt_cha_ptn and bt_cha2_ptn hold 26 patterns each (452..477, 478..503),
    // 13 per member.
    public short[] btl_ptn_start = new short[] { 452, 465, 478, 491 };
    // Idle cycle per member: cycle length, then one pattern offset per two ticks.
    public short[][] idling_ptn_tbl = Enumerable.Range(0, 4).Select(i => new short[] { 2, 0 }).ToArray();
    public short[][] face_pos_tbl = Enumerable.Range(0, 4).Select(i => new short[4]).ToArray();
    public int[] chr_name_col = new int[10];
    // Levels 0..98 by the six stats (HP, SP, strength, defence, intelligence, speed), growth
    // ranks, per-member corrections. Placeholder rows: each level adds the same amounts.
    public short[][] stat_tbl = Enumerable.Range(0, 99).Select(i => new short[] { (short)(30 + 10 * i), (short)(10 + 3 * i), (short)(8 + 2 * i), (short)(6 + 2 * i), (short)(5 + 2 * i), (short)(5 + 2 * i) }).ToArray();
    // Rank 0, the rank of every member, takes the level's row as it is.
    public short[] lvup_par_tbl = new short[] { 100 };
    public sbyte[][] chr_up_rank = Enumerable.Range(0, 4).Select(i => new sbyte[6]).ToArray();
    public short[][] chr_stat_hosei = Enumerable.Range(0, 4).Select(i => new short[6]).ToArray();
    public short[] chr_ptn_idx_tbl = new short[70];

    // Pattern tables (x, y, w, h per pattern), each closed by one entry the loader skips; the
    // counts run to the next table's first pattern.
    public short[] bt_cha_ptn = new short[26 * 4 + 1];
    public short[] bt_cha2_ptn = new short[26 * 4 + 1];
    // These four load with cut_cen_data_flg: six values per pattern, the last two a centre
    // (efe_tex_center from 0, 264, 274 and 276).
    public short[] maho00_ptn = new short[80 * 6 + 1];
    public short[] maho01_ptn = new short[5 * 6 + 1];
    public short[] mon00_ptn = new short[1 * 6 + 1];
    public short[] mon01_ptn = new short[1 * 6 + 1];
    public short[] mon_buki_ptn = new short[19 * 4 + 1];
    public short[] mon_buki2_ptn = new short[4 * 4 + 1];
    public short[] bup_all_ptn = new short[7 * 4 + 1];
    public short[] bup_all1_ptn = new short[7 * 4 + 1];
    public short[] bup_all2_ptn = new short[7 * 4 + 1];
    public short[] bup_all3_ptn = new short[7 * 4 + 1];
    // Faces and mouths, 8 patterns per member from 562.
    public short[] bup_all8_ptn = new short[32 * 4 + 1];

    // Skills: 197 names, one closing row (ids at or past Length - 1 are out of range).
    // Skill 0, the hero's first: SP cost (column 0) 4 and power (column 7) 150 %.
    public short[][] skill_data_tbl = Enumerable.Range(0, 198).Select(i => i == 0 ? new short[] { 4, 0, 0, 0, 0, 0, 0, 150, 0, 0, 0, 0, 0, 0 } : new short[14]).ToArray();
    // Weapons 52..143, each member's 23 in turn, each row closed by one skipped entry. Entries
    // number the member's skills from 1: weapons 52..54 teach the hero skill 0.
    public short[][] wep_use_skill_tbl = Enumerable.Range(0, 92).Select(i => i < 3 ? new short[] { 1, 0 } : new short[1]).ToArray();

    // Monsters: 172 names; monster_skill_tbl rows by monster data column 18 less one (and 28, 30).
    // Monster 30 (picture 0, size 1, level 1, drop item 1, habitat unknown) is the one the start
    // map meets; its stats are in set_041. Placeholder values.
    public short[][] monster_dat_tbl2 = Enumerable.Range(0, 172).Select(i => i == 30 ? new short[] { 0, 1, 1, 1, -1 } : new short[5]).ToArray();
    public short[][] monster_skill_tbl = Enumerable.Range(0, 172).Select(i => new short[5]).ToArray();
    // Groups 0..59 are rolled from an 8-wide row; groups 60..124 list their monsters, closed by
    // one skipped entry. Group 1: one monster 30, no limited monster.
    public short[][] monster_group_tbl = Enumerable.Range(0, 125).Select(i => i == 1 ? new short[] { 30, 30, 30, 30, 1, 1, -1, -1 } : new short[i < 60 ? 8 : 1]).ToArray();
    // Monster images: mon 0..19 and bos 20..29, width and height each.
    public short[] monster_image_size = new short[60];
    // Lists that close with one row the search skips.
    public short[][] emy_wep_tbl = new short[][] { new short[7] };
    public short[][] fast_msg_tbl_idx_tbl = new short[][] { new short[3] };
    public short[] btl_bgm_bos_tbl = new short[1];
    public short[] hosei_tbl = new short[2];
    // Think row: target row, then 6-wide entries (condition, value, action, cure-only, -, limit),
    // closed by a -1 condition. Row 0: always (condition 0) action row 0.
    public short[][] btl_mon_thk_tbl = new short[][] { new short[] { 0, 0, 0, 0, 0, 0, 0, -1 } };
    // Action row: (chance, action) pairs; row 0 attacks (action 0) every time.
    public short[][] btl_mon_act_tbl = new short[][] { new short[] { 100, 0 } };
    // (chance, target) pairs; each list must end with a pair whose chance is 100.
    public sbyte[][] btl_mon_tag_thk_tbl = new sbyte[][] { new sbyte[] { 100, 0 } };
    public short[] btl_btbg_tbl = new short[30];
    // Encounter step range of fields 1..30 (field 0 has its own): the world map's values.
    public short[][] encount_hosuu_tbl = Enumerable.Range(0, 31).Select(i => new short[] { KEY_DIR_22, KEY_DIR_6 }).ToArray();
    // Walk and throw tile ranges of map pictures 0..6 (throw from 1); -1 is none.
    public sbyte[][][] atrTbl = Enumerable.Range(0, 7).Select(i => new sbyte[][] { new sbyte[] { -1, -1 }, new sbyte[] { -1, -1 } }).ToArray();
    public sbyte[][] trwTbl = Enumerable.Range(0, 6).Select(i => new sbyte[] { -1, -1 }).ToArray();

    // Encyclopedia order: 11 kana (-2..-12) or 23 letter (-2..-24) headings and 172 monsters,
    // closed by one skipped entry; heading positions, the English ones ending at 9999. Placeholder
    // order: a heading every 17 rows, the monsters in id order between them.
    public short[] mon_zukan_narabi_tbl = Enumerable.Range(0, 11 + 172).Select(i => (short)(i % 17 == 0 ? -2 - i / 17 : i - i / 17 - 1)).Append((short)0).ToArray();
    public short[] e_mon_zukan_narabi_tbl = new short[23 + 172 + 1];
    public int[] mon_zukan_atama_tbl = Enumerable.Range(0, 11).Select(i => 17 * i).Append(0).ToArray();
    public int[] e_mon_zukan_atama_tbl = Enumerable.Repeat(0, 23).Append(9999).ToArray();

    // Items 0..299: 0 consumables, 52 weapons, 144 armour, 196 accessories, 265 key items.
    public short[] item_base_tbl = new short[] { 0, KEY_DIR_ANA_ALL3, 144, 196, 265 };
    public short[] item_col_tbl = new short[5];
    // Flags (kind bits 1 weapon, 4 armour, 2 and 8 accessories; 16 usable from the menu), member,
    // effect type, members who may wear it (bit per member); flag 128 offers an item in battle. Items 0
    // and 1 heal HP (types 1 and 2), from the menu and in battle; weapons 52..54 are the hero's, and
    // orbs 196, 197 and 200 fit his weapon's orb slot.
    public sbyte[][] item_dat_tbl = Enumerable.Range(0, 300).Select(i => i <= 1 ? new sbyte[] { 16 | -128, 0, (sbyte)(i + 1), 0 } : i >= 52 && i <= 54 ? new sbyte[] { 1, 0, 0, 1 } : i == 196 || i == 197 || i == 200 ? new sbyte[] { 2, 0, 0, 1 } : new sbyte[4]).ToArray();
    // Battle use: column 1 flags (1 heals HP), column 2 amount, column 3 skill.
    public int[][] item_effect_no_tbl = Enumerable.Range(0, 300).Select(i => i <= 1 ? new int[] { 0, 1, 0, 0 } : new int[4]).ToArray();
    // Shop n sells the items whose item_shop_tbl bit 1 << n is set, as scr_hensu[244] picks
    // items (0) or equipment (1); a sale pays half the price. Placeholder: shop 1 sells item 1
    // for 20G and weapons 53 and 54 for 100G and 300G; the other items have no price (-1) and
    // are not bought back.
    public int[] item_price_tbl = Enumerable.Range(0, 300).Select(i => i == 1 ? 20 : i == 53 ? 100 : i == 54 ? 300 : -1).ToArray();
    public int[] item_shop_tbl = Enumerable.Range(0, 265).Select(i => i == 1 || i == 53 || i == 54 ? 1 << 1 : 0).ToArray();
    // 49 (price, item) pairs.
    public short[] item_guild_shop_tbl = new short[98];
    // Effect types 1..5, 6..10, 11..14 (HP row, SP row) and 54..58.
    public short[] item_heal_hp_add_tbl = new short[] { 10, 20, 0, 0, 0 };
    public short[] item_heal_mp_add_tbl = new short[5];
    public short[][] item_heal_hmp_add_tbl = new short[][] { new short[4], new short[4] };
    public short[] item_skill_gage_add_tbl = new short[5];
    // Orbs 196..199 and 200..209, by the first pick and the second; every pair of one rank has a
    // product. Placeholder: every pair makes orb 200.
    public short[][] gousei_orb_tblB = Enumerable.Range(0, 4).Select(i => Enumerable.Repeat((short)200, 4).ToArray()).ToArray();
    public short[][] gousei_orb_tblA = Enumerable.Range(0, 10).Select(i => Enumerable.Repeat((short)200, 10).ToArray()).ToArray();

    // Equipment slots by mode: 0 weapon (330), 1 accessory 1 (338), 2 armour (334), 3 accessory
    // 2 (533), the order of con's table; item_soubi cascades 1 after 0 and 3 after 2, and checks
    // 338 against 533 for an accessory that takes both. Mode n takes kind bit 1 << n.
    public short[] soubi_idx_tbl = new short[] { 330, 338, 334, 533 };
    public sbyte[] soubi_type_tbl = new sbyte[] { 0, 1, 2, 3 };
    // Strength of weapons 52..143, defence of armour 144..195; placeholders for the hero's first
    // three weapons.
    public short[] wep_str_tbl = new short[] { 3, 6, 10 }.Concat(new short[92 - 3]).ToArray();
    public short[] amr_def_tbl = new short[52];
    // Items 52..264.
    public short[][] equ_up_stat_tbl = Enumerable.Range(0, 213).Select(i => new short[6]).ToArray();
    public short[][] chr_soubi_wep_tbl = Enumerable.Range(0, 4).Select(i => new short[1]).ToArray();
    // Mastery per member: first and last scr_hensu of its 23 weapons (689 + weapon - 52), first
    // weapon.
    public short[][] jyukurendo_hen_tbl = new short[][]
    {
        new short[] { 689, 711, 52 }, new short[] { 712, 734, 75 }, new short[] { 735, 757, 98 }, new short[] { 758, 780, 121 }
    };

    // Shader parts of makeMaterial: properties 0; combine 0 textures, 1 the dynamic font.
    public static string[] properties_tbl = new string[] { "" };
    public static string[] combine_tbl = new string[] { "combine texture * primary", "combine primary, texture * primary" };
    // Choice order for \R: rows 0 and 1 serve two lines, all eight serve three.
    public sbyte[][] rnd_sel_tbl = new sbyte[][]
    {
        new sbyte[] { 0, 1, 2 }, new sbyte[] { 1, 0, 2 }, new sbyte[] { 0, 2, 1 }, new sbyte[] { 1, 2, 0 },
        new sbyte[] { 2, 0, 1 }, new sbyte[] { 2, 1, 0 }, new sbyte[] { 0, 1, 2 }, new sbyte[] { 1, 0, 2 }
    };

    // Text tables; the static constructor fills them.
    public static string[] skill_name_tbl;
    public static string[] skill_setumei_tbl;
    public static string[] chr_name_tbl;
    public static string[] item_setumei_tbl;
    public static string[] monster_name_tbl;
    public static string[] btl_msg_tbl;
    public static string[] zoku_name_tbl;
    public static string[] e_skill_name_tbl;
    public static string[] e_skill_setumei_tbl;
    public static string[] e_item_setumei_tbl;
    public static string[] e_monster_name_tbl;
    public static string[] e_btl_msg_tbl;
    public static string[] e_zoku_name_tbl;
}
