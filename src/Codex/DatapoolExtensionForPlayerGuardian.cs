/*
 * Adapts guardian data into PlayerGuardianInfo objects. It converts a guardian_t sequence lazily
 * and exposes the pool's owned-guardian list. It also builds a 300-entry list of copies of the
 * first guardian entry, each tagged with its loop index as dummyId.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Codex;
using Datapool.Staticdata;


namespace Codex {

	public static class DatapoolExtensionForPlayerGuardian
	{
		public static IEnumerable<PlayerGuardianInfo> ToPlayerGuardianInfo (this IEnumerable<guardian_t> self)
		{
			// Deferred: every enumeration of the result creates new PlayerGuardianInfo instances.
			return self.Select (p => new PlayerGuardianInfo(p));
		}

		public static List<PlayerGuardianInfo> HaveGuardians (this DATAPOOL self)
		{
			return self.haveGuardians;
		}

		public static List<PlayerGuardianInfo> HaveGuardiansDummy (this DATAPOOL self)
		{
			List<PlayerGuardianInfo> list = new List<PlayerGuardianInfo>();
			for(int i=0;i<300;i++)
			{
				var info = new PlayerGuardianInfo(self.guardian[0]);
				info.dummyId = i;
				list.Add(info);
			}
			return list;
		}
	}


}
