using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;

namespace Codex
{
	/// <summary>Which art of a guardian a thumbnail shows.</summary>
	public enum GuardianThumnailType
	{
		Icon,
		Orb,
		Box,
	}

	/// <summary>
	/// Guardian thumbnails are packed a hundred ids to a sheet per art kind ("GuardianIcon_000" holds
	/// ids 0–99); this loads the sheets a set of guardians needs.
	/// </summary>
	public static class ThumbnailSpriteBatchLoader
	{
		private const int GuardiansPerSheet = 100;

		public static IEnumerable<string> GetGuardianThumnailSpriteSheetName(int[] guardianIds, GuardianThumnailType type)
		{
			return guardianIds
				.Select(id => "Guardian" + type + "_" + (id / GuardiansPerSheet).ToString("D3"))
				.Distinct();
		}

		public static IObservable<Unit> LoadGuardianThumbnailSprite(int[] guardianIds, GuardianThumnailType type, ISpriteUser owner)
		{
			return SpriteLoader.LoadSpriteSheets(GetGuardianThumnailSpriteSheetName(guardianIds, type), owner);
		}

		public static IObservable<Unit> LoadGuardianThumbnailSprite(int guardianId, GuardianThumnailType type, ISpriteUser owner)
		{
			return LoadGuardianThumbnailSprite(new[] { guardianId }, type, owner);
		}
	}
}
