/*
 * Reveals an ADVData message one visible character at a time in a UI Text. tagCheck first strips
 * paired rich-text tags and records where each tagged span sits in the stripped text. PlayPage
 * then appends each character wrapped in its span's tags, waiting between characters according to
 * the text speed option.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Codex{
	public class TypeWriter : MonoBehaviour {

		protected bool isAllDisplay;

		private ADVData _data;

		protected Text Message;

		List<tagData> tagDataList = new List<tagData>();

		protected string deleteTagMessage = string.Empty;

		public virtual IEnumerator PlayPage(ADVData data)
		{
			_data = data;
			string rawText = string.Empty;
			Message.text = string.Empty;

			int charIndex = 0;
			yield return StartCoroutine(tagCheck());

			// A speed of 4 or more shows the whole message at once; setting isAllDisplay mid-play
			// also jumps to the full text at the next character.
			if( ApplicationManager.optionDatas.TextSpeed >= 4f )
			{
				isAllDisplay = true;
			}
			
			foreach (var ward in deleteTagMessage.ToCharArray()) 
			{
				string tagHead = string.Empty;
				string tagTail = string.Empty;
				
				if (isAllDisplay) {
					Message.text = data.message;
					isAllDisplay = false;
					yield break;
				}

				foreach (var tData in tagDataList) 
				{
					// _endIndex holds the span length, so the range is [_startIndex, _startIndex +
					// _endIndex); if several spans match, the last one in the list wins.
					if (tData._startIndex <= charIndex && tData._startIndex + tData._endIndex > charIndex) 
					{
						tagHead = tData._tag;
						tagTail = tData._endTag;
					}
				}

				rawText += tagHead + ward.ToString() + tagTail;
				Message.text = rawText;
				charIndex++;
				// A speed of 3 gives (4 - 3) * 2 / 100 = 0.02 s per character.
				yield return new WaitForSeconds((4f - ApplicationManager.optionDatas.TextSpeed) * 2f / 100f);
			}
		}

		IEnumerator tagCheck()
		{
			tagDataList = new List<tagData> ();
			string tmp = _data.message;
			int tagTop=0;
			int tagEnd=0;
			int tagTop2=0;
			int tagEnd2=0;
			int TagNum =0;
			int TagNum2=0;
			// Example: "ab<b>cd</b>e" gives tag "<b>" at 2 and "</b>" at 7, so the span length is
			// 7 - (2 + 3) = 2, stored as (2, 2). Removing both tags leaves "abcde", so indices in
			// later passes are positions in already-stripped text.
			while (tmp.IndexOf ("<")!=-1)
			{
				tagTop = tmp.IndexOf("<");
				if ( tagTop == -1 ) yield break;
				tagEnd = tmp.IndexOf(">",tagTop);
				tagTop2 = tmp.IndexOf("<",tagEnd);

				tagEnd2 = tmp.IndexOf(">",tagTop2);
				TagNum = tagEnd - tagTop + 1;
				TagNum2 = tagEnd2 - tagTop2 + 1;
				int textlength = tagTop2 - tagEnd;

				string tag = tmp.Remove(0,tagTop);
				tag = tag.Remove(tagEnd-tagTop+1);
				string tagStop = tmp.Remove(0,tagTop2);
				if( tagStop.Length > TagNum2 )
				{
					tagStop = tagStop.Remove(tagEnd2-tagTop2+1);
				}
				int relativeTagTop2 = tagTop2 - (tagTop+tag.Length);
				
				tagDataList.Add(new tagData(tagTop,relativeTagTop2,tag,tagStop));

				int start = tmp.IndexOf("<");
				int end = tmp.IndexOf(">");

				tmp = tmp.Remove(tagTop,TagNum);
				tmp = tmp.Remove(tagTop2-TagNum,TagNum2);
			}

			deleteTagMessage = tmp;
		}
		
		class tagData
		{

			public tagData(int index,int endIndex,string tag,string endTag)
			{
				_startIndex = index;
				_endIndex = endIndex;

				_tag = tag;
				_endTag = endTag;
			}

			public int _startIndex;
			public int _endIndex;

			public string _tag;
			public string _endTag;
			
			public int tagLength{
				get{return _tag.Length;}
			}

			public int tagEndLength{
				get{return _endTag.Length;}
			}
		}
	}
}
