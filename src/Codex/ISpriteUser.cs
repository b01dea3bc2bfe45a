using System;

namespace Codex
{
	/// <summary>An owner of loaded sprite sheets: SpriteLoader keeps a sheet while one of its users lives.</summary>
	public interface ISpriteUser
	{
		IObservable<ISpriteUser> OnDestroyAsSpriteUserObservable();
	}
}
