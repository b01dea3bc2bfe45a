/*
 * Fluent Unity UI helpers: the color, position and scale setters change a Graphic or RectTransform
 * and return that same object so calls can chain. The button helpers wrap UniRx click streams. The
 * badge helpers find, create or remove a named child under a parent GameObject, using Unity.Linq
 * traversal. No state is shared; each method works only on its arguments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Unity.Linq;
using DG.Tweening;

namespace Codex
{
	public static class uGUIExtensions
	{
		public static T SetAlpha<T>( this T self, float alpha ) where T : Graphic
		{
			// Color is a struct, so it is copied, changed and assigned back; setting self.color.a
			// directly would not compile.
			var sc = self.color;
			sc.a = alpha;
			self.color = sc;

			return self;
		}

		public static T SetColor<T>( this T self, Color color ) where T : Graphic
		{
			self.color = color;

			return self;
		}

		public static T SetColor<T>( this T self, int r, int g, int b ) where T : Graphic
		{
			// Channels are scaled from 0–255 into 0–1, so (255, 128, 0) becomes (1, about 0.502,
			// 0), with alpha at 1.
			return SetColor<T>( self, new Color( r / 255f, g / 255f, b / 255f ) );
		}

		public static RectTransform SetAnchoredPosX( this RectTransform self, float x )
		{
			var pos = self.anchoredPosition;
			pos.x = x;
			self.anchoredPosition = pos;
			return self;
		}

		public static RectTransform SetAnchoredPosY( this RectTransform self, float y )
		{
			var pos = self.anchoredPosition;
			pos.y = y;
			self.anchoredPosition = pos;
			return self;
		}

		public static RectTransform SetAnchoredPos( this RectTransform self, float x, float y )
		{
			self.anchoredPosition = new Vector2( x, y );
			return self;
		}

		public static RectTransform SetAnchoredPos( this RectTransform self, Vector2 pos )
		{
			self.anchoredPosition = pos;
			return self;
		}

		public static RectTransform SetScale( this RectTransform self, float x, float y )
		{
			return SetScale( self, new Vector2( x, y ) );
		}

		public static RectTransform SetScale( this RectTransform self, Vector2 scale )
		{
			// Only x and y are replaced; z of localScale is kept.
			var pos = self.localScale;
			pos.x = scale.x;
			pos.y = scale.y;
			self.localScale = pos;
			return self;
		}

		public static IEnumerable<Image> SetSprite( this IEnumerable<Image> self, Sprite sprite )
		{
			// The sequence is enumerated here, and the same sequence is returned. A lazy query
			// would run again for the next consumer.
			foreach ( var image in self ) {
				image.sprite = sprite;
			}

			return self;
		}

		public static Sprite CreateSprite( this Texture2D texture )
		{
			Sprite sprite = null;
			if ( texture != null ) {
				// The rect covers the whole texture, and the pivot is its center.
				sprite = Sprite.Create( texture, new Rect( 0, 0, texture.width, texture.height ), new Vector2( 0.5f, 0.5f ) );
				sprite.name = texture.name;
				texture = null;
			}

			return sprite;
		}

		public static void SetActive( this UIBehaviour self, bool isActive )
		{
			// Unity's overloaded equality also treats a destroyed component as null, so it is
			// skipped too.
			if ( self != null ) {
				self.gameObject.SetActive( isActive );
			}
		}

		/// <summary>
		/// OnClickAsObservableしたタイミングでThisを返す / Button Sideeffect
		/// </summary>
		public static IObservable<Button> onClickAsObservableSelf( this Button self )
		{
			// Each click emits the button itself, so one handler shared by many buttons can tell
			// which one fired.
			return self.OnClickAsObservable()
				.Select( _ => self );
		}

		/// <summary>
		/// OnClickAsObservableを一度のみ購読 / OnceUIButtonObservable
		/// </summary>
		public static IObservable<Unit> OnClickAsObservableOnce( this Button self )
		{
			// Emits the first click and then completes, so the subscription ends by itself.
			return self.OnClickAsObservable()
				.FirstOrDefault();
		}

		/// <summary>
		/// 小窓を生成し、変更を行う
		/// </summary>
		/// <returns>生成した小窓</returns>
		/// <param name="self">親</param>
		/// <param name="childOriginal">小窓の原型</param>
		/// <param name="InitPos">初期位置</param>
		/// <param name="num">数値</param>
		/// <param name="_name">名前</param>
		public static GameObject SetBagde( this GameObject self, GameObject childOriginal, Vector2 InitPos, int num = 0, String _name = "Badge" )
		{
			// A match is any child whose name contains _name, so "Badge" also matches "BadgeBig".
			// When a child is found, childOriginal and InitPos are ignored, and a num of 0 leaves
			// the old count shown.
			if ( !( self.Children().NullOrEmpty() )) {
				if ( self.Children().Any( a => a.name.Contains( _name ) ) ) {
					var child = self.Children().FirstOrDefault( a => a.name.Contains( _name ) );
					if ( child != null && num != 0 ) {
						child.GetComponentInChildren<Text>().text = num.ToString();
					}
					return child;
				}
			}
			// Clones the template under self, then gives the clone the exact name that later
			// lookups search for.
			GameObject uiChild = self.Add( childOriginal );
			uiChild.name = _name;
			var rt = uiChild.GetComponent<RectTransform>();
			rt.anchoredPosition = InitPos;
			// Activated here because the template may be inactive.
			uiChild.SetActive( true );
			if ( num != 0 ) {
				uiChild.GetComponentInChildren<Text>().text = num.ToString();
			}
			return uiChild;
		}

		public static void DeleteBagde( this GameObject self, String _name = "Badge" )
		{
			if ( !( self.Children().NullOrEmpty() )) {
				// Only the first child whose name contains _name is removed.
				var child = self.Children().FirstOrDefault( a => a.name.Contains( _name ) );
				child.Destroy();
			}
		}
	}
}
