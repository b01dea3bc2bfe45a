using System;
using System.Collections;
using UniRx;

namespace Codex
{
	/// <summary>A list cell filled from one data item by a coroutine.</summary>
	public abstract class CustomCellView<T> : Object2D
	{
		protected abstract IEnumerator SetCell(T data);

		/// <summary>Fills the cell; completes when it is ready.</summary>
		public IObservable<Unit> SetCellAsync(T data)
		{
			return Observable.FromCoroutine(() => SetCell(data));
		}
	}
}
