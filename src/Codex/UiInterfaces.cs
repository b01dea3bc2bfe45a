using System;
using UniRx;
using UnityEngine.EventSystems;

namespace Codex
{
	/// <summary>A screen-wide UI part (header, menu, status bar) that animates in and out with the screens.</summary>
	public interface IScreenAnimation
	{
		IObservable<Unit> ShowAnimationAsync(CONSTPARAM.Screensetting.ENUM_transition_type type);
		IObservable<Unit> HideAnimationAsync(CONSTPARAM.Screensetting.ENUM_transition_type type);
	}

	/// <summary>Told when a map icon scrolls into or out of view.</summary>
	public interface IConVisibleObserver
	{
		void OnBecameIConVisible();
		void OnBecameIConInvisible();
	}

	/// <summary>What a skill button's pointer does to the MP gauge.</summary>
	public enum PointerEvent
	{
		PE_Enter,
		PE_Exit,
	}

	/// <summary>Receives a skill button's pointer events (through ExecuteEvents) with the MP it would use.</summary>
	public interface IRecieveUserAction : IEventSystemHandler
	{
		void OnPointerEvent(PointerEvent pointerEvent, int useMp);
	}
}
