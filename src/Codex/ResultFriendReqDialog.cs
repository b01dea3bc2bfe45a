/*
 * Dialog that shows a player's level, level cap, ID, name, icon and crown count, taken from the
 * ResultFriendData passed as the screen argument. BeforeInitializeScreen fills the view. The no
 * button closes the dialog with false. FriendRequestAsync, once a caller subscribes, closes the
 * dialog with true on the OK tap and then sends the friend request for that player's uid.
 */
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Datapool.Staticdata;

namespace Codex
{

    public class ResultFriendReqDialog : ScreenBase
    {
    	[SerializeField]
    	private Button okButton;

    	[SerializeField]
    	private Button noButton;

    	[SerializeField]
    	private Image thumbnail;

    	[SerializeField]
		private Text nowLevelText;
    	[SerializeField]
		private Text maxLevelText;
    	[SerializeField]
		private Text friendIDText;
    	[SerializeField]
		private Text nameText;

    	[SerializeField]
		private Text crownNumText;  
		[ReadOnly, SerializeField]
    	private ResultFriendData friendData;

        protected override IEnumerator BeforeInitializeScreen(IObservable<Unit> initialRequestDataAsObservable)
        {
        	// Precondition: Argument must be a ResultFriendData; any other type makes the as-cast
        	// null and the next line then throws.
        	friendData = this.Argument as ResultFriendData;
        	nowLevelText.text = friendData.level.ToString();
        	// With no static data, the cap text is empty and the icon sprite and material are
        	// cleared.
        	maxLevelText.text = (friendData.sdata != null) ? "/" + friendData.sdata.levelcap : string.Empty;
        	nameText.text = friendData.name;
        	friendIDText.text = "ID:" + friendData.friendId;

			thumbnail.sprite = (friendData.sdata != null) ? friendData.sdata.thumbnail() : null;
			thumbnail.material = (friendData.sdata != null) ? friendData.sdata.IconMaterial() : null;
			
			
	        // The crown badge (the count text's parent) is hidden by default and shown only for a
	        // positive count. The count is capped at 99, so 150 shows as 99.
	        crownNumText.transform.parent.gameObject.SetActive(false);
	        int ucrown = friendData.ucrown;
			if( ucrown > 99 ) ucrown = 99;

			if (ucrown > 0) {
				crownNumText.text = ucrown.ToString();
				crownNumText.transform.parent.gameObject.SetActive (true);
			}

            yield break;
        }

        protected override void InitializeScreen()
        {
            base.InitializeScreen();

			noButton.OnClickAsObservable()
				.Subscribe(_ => {
				    SingletonBase<ScreenManager>.Instance.CloseDialog(false);
				})
				.AddTo(this);
        }

        /// <summary>
        /// Each OK tap closes the dialog before the request is sent, and each request result comes
        /// out as a Unit. The uid is read from friendData at tap time, so BeforeInitializeScreen
        /// must have run first.
        /// </summary>
        public IObservable<Unit> FriendRequestAsync(){
        	return
		    okButton.OnClickAsObservable()
		        .Do(_ => 
		        {
		            SingletonBase<ScreenManager>.Instance.CloseDialog(true);
		        })
		        .SelectMany(_ =>
		        ObservableJRpc.FriendRequest(friendData.uid, false)
		        )
		        .AsUnitObservable();
		}

        public override IEnumerator InitialRequestData()
        {
            yield break;
        }
    }
}
