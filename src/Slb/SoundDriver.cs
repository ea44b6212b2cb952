/*
 * Keeps all sound state in static fields: audio_name holds registered table entries and audio_data
 * holds the loaded clips, indexed by the same slot. Sound effects play one-shot on the SEObject
 * audio source under the base camera, while channel 0 is looping BGM on the main camera's audio
 * source. snd_init must run after GlobalState.base_camera is set; then snd_table_set registers
 * entries and snd_table_trans loads them. pause_flg and req_wait hold off requests, and a BGM
 * request made during req_wait is kept in resume_no until snd_drv_ctrl starts it.
 */
using Globals;
using System;
using UnityEngine;

namespace Slb
{
	public class SoundDriver
	{
		public static AudioSource audio_se;

		public static AudioClip[] audio_data = new AudioClip[Def.SeMax];

		private static string err_msg;

		public static int[] play_snd_no = new int[Def.ChMax];

		public static AudioTable[] audio_name = new AudioTable[Def.SoundFileMax];

		public static int init_flg = 0;

		public static int ch_se_cnt = 0;

		public static float se_vol = 1f;

		public static float bgm_vol = 1f;

		public static float voice_vol = 1f;

		public static float bgm_vol_bk = 0f;

		/// <summary>
		/// Number of snd_drv_ctrl calls to wait before requests play; snd_init sets it to 5.
		/// </summary>
		public static int req_wait = 0;

		public static int pause_flg = 0;

		public static int resume_no = -1;

		public static int old_bgm_no = -1;

		/// <summary>
		/// Slot of the BGM clip freed by snd_table_release; the next snd_table_trans reloads it.
		/// </summary>
		public static int release_bgm_no = -1;

		private static void Start()
		{
			SoundDriver.snd_init();
		}

		private void Update()
		{
		}

		public static void snd_drv_pause(int mode)
		{
			SoundDriver.pause_flg = mode;
		}

		public static void snd_resume(int bgm_no, int wait)
		{
			SoundDriver.req_wait = wait;
			SoundDriver.resume_no = bgm_no;
		}

		/// <summary>
		/// Each call counts req_wait down by one unless paused, and on reaching 0 it plays the
		/// deferred BGM. For example, after snd_resume(3, 15), BGM 3 plays on the fifteenth call.
		/// </summary>
		public static void snd_drv_ctrl()
		{
			if (SoundDriver.pause_flg != 0)
			{
				return;
			}
			if (SoundDriver.req_wait > 0)
			{
				SoundDriver.req_wait--;
			}
			if (SoundDriver.req_wait == 0)
			{
				if (SoundDriver.resume_no != -1)
				{
					SoundDriver.bgm_req(SoundDriver.resume_no);
					SoundDriver.resume_no = -1;
				}
			}
		}

		public static void snd_init()
		{
			if (SoundDriver.init_flg == 0)
			{
				SoundDriver.init_flg = 1;
				SoundDriver.ch_se_cnt = 0;
				for (int i = 0; i < Def.ChMax; i++)
				{
					SoundDriver.play_snd_no[i] = -1;
				}
				for (int i = 0; i < Def.SeMax; i++)
				{
					SoundDriver.audio_data[i] = null;
					SoundDriver.audio_name[i] = null;
				}
				SoundDriver.req_wait = 5;
				GameObject gameObject = GlobalState.base_camera.GetComponent<Transform>().FindChild("SEObject").gameObject;
				SoundDriver.audio_se = gameObject.GetComponent<AudioSource>();
			}
		}

		/// <summary>
		/// st and ed both 0 mean the whole table. Entries are copied by reference into audio_name
		/// from record_start, stopping at ed or at slot SeMax, whichever comes first.
		/// </summary>
		public static void snd_table_set(AudioTable[] audio_tbl, int record_start, int st, int ed)
		{
			if (st == 0 && ed == 0)
			{
				st = 0;
				ed = audio_tbl.Length;
			}
			while (st < ed && record_start < Def.SeMax)
			{
				SoundDriver.audio_name[record_start] = audio_tbl[st];
				record_start++;
				st++;
			}
		}

		/// <summary>
		/// Flag 1 clips are loaded on every call, but a flag 2 clip only in the slot recorded by
		/// snd_table_release, so only the BGM that was in memory at the pause comes back. A failed
		/// load stores the exception text in err_msg and moves on.
		/// </summary>
		public static void snd_table_trans()
		{
			for (int i = 0; i < Def.SeMax; i++)
			{
				if (SoundDriver.audio_name[i] != null)
				{
					try
					{
						if (SoundDriver.audio_name[i].flg != 0)
						{
							if (SoundDriver.audio_name[i].flg == 1)
							{
								SoundDriver.audio_data[i] = (Resources.Load(SoundDriver.audio_name[i].name) as AudioClip);
							}
							else if (SoundDriver.release_bgm_no != -1 && SoundDriver.release_bgm_no == i)
							{
								SoundDriver.audio_data[i] = (Resources.Load(SoundDriver.audio_name[i].name) as AudioClip);
								SoundDriver.release_bgm_no = -1;
							}
						}
					}
					catch (Exception ex)
					{
						SoundDriver.err_msg = ex.ToString();
					}
				}
			}
		}

		/// <summary>
		/// Drops every loaded clip and lets Unity unload the assets. If several loaded clips have
		/// flag 2, the highest slot is the one remembered.
		/// </summary>
		public static void snd_table_release()
		{
			for (int i = 0; i < Def.SeMax; i++)
			{
				if (SoundDriver.audio_data[i] != null)
				{
					if (SoundDriver.audio_name[i].flg == 2)
					{
						SoundDriver.release_bgm_no = i;
					}
					SoundDriver.audio_data[i] = null;
				}
			}
			Resources.UnloadUnusedAssets();
		}

		public static void snd_dat_release(int idx)
		{
			if (SoundDriver.audio_data[idx] != null || SoundDriver.audio_name[idx] != null)
			{
				SoundDriver.audio_name[idx] = null;
				SoundDriver.audio_data[idx] = null;
			}
		}

		/// <summary>
		/// A negative ch skips the pause and wait checks and maps to a channel: -1 stops channel 0
		/// and -2 stops channel 1. Stopping channel 0 also clears the main camera clip and frees
		/// the BGM data unless it has flag 1. Channel 1 stops the effect source even when nothing
		/// is recorded for it. During req_wait, a plain stop of channel 0 only cancels the deferred
		/// BGM.
		/// </summary>
		public static void se_stop(int ch)
		{
			if (SoundDriver.pause_flg != 0 && ch >= 0)
			{
				return;
			}
			if (SoundDriver.req_wait > 0 && ch >= 0)
			{
				if (ch == 0)
				{
					SoundDriver.resume_no = -1;
				}
				return;
			}
			if (ch < 0)
			{
				ch = ch * -1 - 1;
			}
			if (SoundDriver.play_snd_no[ch] != -1)
			{
				int num = SoundDriver.play_snd_no[ch];
				SoundDriver.play_snd_no[ch] = -1;
				SoundDriver.old_bgm_no = -1;
				if (ch == 0)
				{
					if (GlobalState.main_camear.audio.isPlaying)
					{
						GlobalState.main_camear.audio.Stop();
					}
					GlobalState.main_camear.audio.clip = null;
					if (SoundDriver.audio_name[num].flg != 1)
					{
						SoundDriver.audio_data[num] = null;
						Resources.UnloadUnusedAssets();
					}
				}
			}
			if (ch == 1)
			{
				SoundDriver.audio_se.Stop();
			}
		}

		/// <summary>
		/// Plays nothing while paused, while waiting, or when the slot's clip is not loaded. All
		/// effects share one source and can overlap.
		/// </summary>
		public static void se_req(int no, int ch)
		{
			if (SoundDriver.pause_flg != 0)
			{
				return;
			}
			if (SoundDriver.req_wait > 0)
			{
				return;
			}
			if (SoundDriver.audio_data[no] != null)
			{
				SoundDriver.audio_se.volume = SoundDriver.se_vol;
				SoundDriver.audio_se.PlayOneShot(SoundDriver.audio_data[no]);
			}
		}

		/// <summary>
		/// Does nothing when that clip is already on the main camera. Otherwise it stops the
		/// current BGM, loads the clip from Resources by its table name and plays it looping at
		/// bgm_vol.
		/// </summary>
		public static void bgm_req(int no)
		{
			if (SoundDriver.pause_flg != 0)
			{
				return;
			}
			if (SoundDriver.req_wait > 0)
			{
				SoundDriver.resume_no = no;
				return;
			}
			if (GlobalState.main_camear.audio.clip == null || GlobalState.main_camear.audio.clip != SoundDriver.audio_data[no])
			{
				SoundDriver.se_stop(0);
				SoundDriver.play_snd_no[0] = no;
				SoundDriver.old_bgm_no = no;
				if (SoundDriver.audio_data[no] != null)
				{
					SoundDriver.audio_data[no] = null;
					GC.Collect();
					GC.WaitForPendingFinalizers();
				}
				SoundDriver.audio_data[no] = (Resources.Load(SoundDriver.audio_name[no].name) as AudioClip);
				GlobalState.main_camear.audio.clip = SoundDriver.audio_data[no];
				GlobalState.main_camear.audio.volume = SoundDriver.bgm_vol;
				GlobalState.main_camear.audio.loop = true;
				GlobalState.main_camear.audio.Play();
			}
		}

		public static void vol_set(float vol)
		{
			SoundDriver.bgm_vol = vol;
			SoundDriver.se_vol = vol;
			GlobalState.main_camear.audio.volume = SoundDriver.bgm_vol;
			SoundDriver.audio_se.volume = SoundDriver.se_vol;
		}

		/// <summary>
		/// A negative value leaves that volume unchanged.
		/// </summary>
		public static void vol_set(float vol1, float vol2, float vol3)
		{
			if (vol1 >= 0f)
			{
				SoundDriver.bgm_vol = vol1;
				GlobalState.main_camear.audio.volume = SoundDriver.bgm_vol;
			}
			if (vol2 >= 0f)
			{
				SoundDriver.se_vol = vol2;
				SoundDriver.audio_se.volume = SoundDriver.se_vol;
			}
		}
	}
}
