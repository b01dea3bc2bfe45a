/*
 * Shows a choice prompt with up to four answer buttons and reports the jump value that was picked.
 * CreatScreen types the prompt through the TypeWriter base, then enables and labels a button for
 * each non-empty select entry and calls ClickEvent. ClickEvent slides the message box up and the
 * button group in. On a button's first click it slides them back and writes that button's jumpID
 * entry into selectedIndex, which ADVScreen watches until it turns nonzero.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Codex
{
    public class ADVSelectScreen : TypeWriter
    {
        [SerializeField]
        Text _name;
        [SerializeField]
        Text _message;
        [SerializeField]
        RectTransform _messageBox;

        [SerializeField]
        Button _select1;
        [SerializeField]
        Button _select2;
        [SerializeField]
        Button _select3;
        [SerializeField]
        Button _select4;

        [SerializeField]
        Button TapEvent;
        [SerializeField]
        CanvasGroup Sitaji;

        /// <summary>
        /// Buttons enabled in CreatScreen, in select order.
        /// </summary>
        List<Button> buttonList = new List<Button>();

        /// <summary>
        /// Jump value per button position, taken from data.selectjump; index i belongs to
        /// _select(i+1).
        /// </summary>
        int[] jumpID;

        public IntReactiveProperty selectedIndex = new IntReactiveProperty();

        public void CreatScreen(ADVData data)
        {
            _name.text = data.name;
            jumpID = data.selectjump;

            // The first tap while the prompt is still typing makes the Sitaji group interactive
            // and sets isAllDisplay; later taps change nothing here.
            TapEvent.OnClickAsObservable().Subscribe(_ => 
            {
                if(!isAllDisplay)
                {
                    Sitaji.interactable = true;
                    Sitaji.blocksRaycasts = true;

                    isAllDisplay = true;
                }
            }).AddTo(this.gameObject);

            // FromCoroutine emits when PlayPage finishes, so the buttons appear only after the
            // prompt text is done. Entry i maps to button i+1. Entries past the fourth hit the
            // default branch and get no button, and empty entries leave their button inactive.
            Observable.FromCoroutine(() => PlayPage(data))
                .Subscribe(_ => {
                    for (var i = 0; i < data.select.Length; i++)
                    {
                        Text text = null;
                        //ロックされていないものだけ表示
                        if (data.select[i] != string.Empty)
                        {
                            switch (i)
                            {
                                case 0:
                                    buttonList.Add(_select1);
                                    // Each button needs a child named JalrarenText holding its
                                    // label; without one, FindChild returns null and the
                                    // GetComponent call fails.
                                    text = _select1.transform.FindChild("JalrarenText").GetComponent<Text>();
                                    _select1.gameObject.SetActive(true);
                                    break;
                                case 1:
                                    buttonList.Add(_select2);
                                    text = _select2.transform.FindChild("JalrarenText").GetComponent<Text>();
                                    _select2.gameObject.SetActive(true);
                                    break;
                                case 2:
                                    buttonList.Add(_select3);
                                    text = _select3.transform.FindChild("JalrarenText").GetComponent<Text>();
                                    _select3.gameObject.SetActive(true);
                                    break;
                                case 3:
                                    buttonList.Add(_select4);
                                    text = _select4.transform.FindChild("JalrarenText").GetComponent<Text>();
                                    _select4.gameObject.SetActive(true);
                                    break;
                                default:
                                    break;
                            }
                            if (text != null) {  text.text = data.select[i]; }
                        }

                        
                        

                    }
                    ClickEvent();
                }).AddTo(this.gameObject);
        }

        private void ClickEvent()
        {
            // Button subscriptions are made only after ShowWindow finishes, so clicks during the
            // slide-in go unheard. FirstOrDefault lets each button report once, and the jump is
            // written only after the slide-out completes. For example, with jumpID {4, 9},
            // clicking _select2 sets selectedIndex to 9, which ADVScreen turns into currentIndex
            // 7.
            ShowWindow().Subscribe(__ =>
            {
                _select1.OnClickAsObservable().Select(_ => jumpID[0]).FirstOrDefault().Subscribe(x =>
                {
                    OnSelectAsObservable().Subscribe(end =>
                    {
                        selectedIndex.Value = x;
                    }).AddTo(this.gameObject);
                }).AddTo(this.gameObject);

                _select2.OnClickAsObservable().Select(_ => jumpID[1]).FirstOrDefault().Subscribe(x =>
                {
                    OnSelectAsObservable().Subscribe(end =>
                    {
                        selectedIndex.Value = x;
                    }).AddTo(this.gameObject);
                }).AddTo(this.gameObject);

                _select3.OnClickAsObservable().Select(_ => jumpID[2]).FirstOrDefault().Subscribe(x =>
                {
                    OnSelectAsObservable().Subscribe(end =>
                    {
                        selectedIndex.Value = x;
                    }).AddTo(this.gameObject);
                }).AddTo(this.gameObject);

                _select4.OnClickAsObservable().Select(_ => jumpID[3]).FirstOrDefault().Subscribe(x =>
                {
                    OnSelectAsObservable().Subscribe(end =>
                    {
                        selectedIndex.Value = x;
                    }).AddTo(this.gameObject);
                }).AddTo(this.gameObject);
            }).AddTo(this.gameObject);
            


            
        }

        IObservable<Unit> ShowWindow()
        {
            Sequence seq = DOTween.Sequence();
            // The target y is taken from the box's current position when the sequence is built: up
            // 70 units over 0.5 s, then the buttons' shared parent moves 1090 units left over 0.3
            // s.
            seq.Append(_messageBox.DOLocalMoveY(_messageBox.localPosition.y + 70f, 0.5f));
            seq.Append(_select1.GetComponent<RectTransform>().parent.DOLocalMoveX(-1090f, 0.3f).SetRelative());

            return seq.onCompleteAsObservable().AsUnitObservable();
        }

        IObservable<Unit> OnSelectAsObservable()
        {
            Sequence seq = DOTween.Sequence();
            // Reverses ShowWindow: the box moves down 70 and the parent 1090 right. The stream
            // fires once the whole sequence completes.
            seq.Append(_messageBox.DOLocalMoveY(_messageBox.localPosition.y - 70f, 0.5f));
            seq.Append(_select1.GetComponent<RectTransform>().parent.DOLocalMoveX(1090f, 0.3f).SetRelative());

            return seq.onCompleteAsObservable().AsUnitObservable();
        }

        public override IEnumerator PlayPage(ADVData data)
        {
            // Unlike ADVScreen, the voice plays here without preloading or a language check,
            // before the prompt is typed into _message.
            if (data.voice != 0)
            {
                VoicePlayer.Instance.PlayAdv(data.voice);
            }

            Message = _message;
            yield return StartCoroutine(base.PlayPage(data));

        }
    }
}
