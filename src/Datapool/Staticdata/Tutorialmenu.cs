/*
 * One settable tutorial menu row: an ID, several int fields, an attention_control string, and
 * message with its message_eng counterpart; unset ints read 0 and unset strings read null.
 */
namespace Datapool.Staticdata
{
	public class Tutorialmenu
	{
		public Tutorialmenu()
		{
		}

		public int ID
		{
			get; set;
		}

		public int arrow_disp
		{
			get; set;
		}

		public string attention_control
		{
			get; set;
		}

		public int battle_tap
		{
			get; set;
		}

		public int control
		{
			get; set;
		}

		public int dialog
		{
			get; set;
		}

		public string message
		{
			get; set;
		}

		public string message_eng
		{
			get; set;
		}

		public int pointing_stick
		{
			get; set;
		}

		public int scene
		{
			get; set;
		}

		public int window
		{
			get; set;
		}
	}
}
