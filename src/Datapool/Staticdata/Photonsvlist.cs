/*
 * Server list row keyed by a string ID, with custom_auth and photon_sv_address.
 */
using System;

namespace Datapool.Staticdata
{
	public class Photonsvlist
	{
		public String ID { get; set; }
		public Int32 custom_auth { get; set; }
		public String photon_sv_address { get; set; }
	}
}
