/*
 * Lists the twenty sound resources that GSYS.Start registers in SoundDriver slots 0 to 19. The
 * second value is the load flag: 1 marks clips loaded up front by snd_table_trans, and 2 marks BGM
 * clips loaded only when bgm_req plays them.
 */
using Slb;

namespace Globals
{
	public class GTbl
	{
		public static AudioTable[] sample_table = new AudioTable[]
		{
			new AudioTable("kre_00", 2),
			new AudioTable("kre_01", 2),
			new AudioTable("kre_02", 2),
			new AudioTable("kre_03", 2),
			new AudioTable("kre_04", 2),
			new AudioTable("kre_05", 2),
			new AudioTable("kre_06", 2),
			new AudioTable("kre_07", 2),
			new AudioTable("kre_08", 1),
			new AudioTable("kre_09", 1),
			new AudioTable("kre_10", 1),
			new AudioTable("kre_11", 1),
			new AudioTable("kre_12", 1),
			new AudioTable("kre_13", 1),
			new AudioTable("kre_14", 1),
			new AudioTable("kre_15", 1),
			new AudioTable("kre_16", 1),
			new AudioTable("kre_17", 1),
			new AudioTable("kre_18", 1),
			new AudioTable("kre_19", 1)
		};
	}
}
