/*
 * Shows a list of tutorial pages one at a time, moved by arrow buttons or a horizontal swipe, and
 * then leaves for another scene. State is the shared page index: PressRight, PressLeft and
 * OnEndDrag change it by one, clamp it to the list, and call PageCtr, which activates only that
 * page and toggles the arrows and the Next button at the ends. Awake starts AssetLoad, which on
 * first launch waits for the page-turn sound before clearing the first-start flag. The Next button
 * runs GotoNext, which starts a FadeBase fade, raises the door image alpha, destroys the tutorial
 * and loads a scene chosen by the scene that opened it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Common;
using Common.DataAccess;
using MiniJSON;
using System.Linq;
using UnityEngine.EventSystems;

// 게임시작 전 튜토리얼을 위한 클래스
public class TutorialManager : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler, IPointerClickHandler
{
    private const string Right = "Right";
    private const string Left = "Left";
    private const string SeName = "SE_launcher";

    [SerializeField] private Button RightArrow;
    [SerializeField] private Button LeftArrow;
    [SerializeField] private Button NextBtn;
    [SerializeField] private GameObject SkipBtn;
    [SerializeField] GameObject _Mask;
    [SerializeField] Image Door;

    /// <summary>
    /// Pages in display order; State indexes into this list.
    /// </summary>
    [SerializeField] private List<GameObject> Page = new List<GameObject>();

    /// <summary>
    /// Screen x positions in pixels at drag start and end, compared in OnEndDrag.
    /// </summary>
    private float _startPos;
    private float _endPos;

    private short State;

    /// <summary>
    /// Set once the first or last page has been shown; PageCtr uses them to undo the end-of-list
    /// toggles only after an end was reached.
    /// </summary>
    private bool IsMin = false;
    private bool IsMax = false;

    /// <summary>
    /// user_tutorialの値(ミッション画面: 1-3 おやじ捕獲, 4-6 阻止シ隊, 7-9 置物破壊)
    /// </summary>
    public enum NEW_TUTORIAL_STATUS
    {
        /// <summary>
        /// The explicit 1 makes the members run 1 to 9 in order, so MISSION_OYAJI_2 is 3 and
        /// MISSION_RAG_3 is 9; inserting a member shifts every later value.
        /// </summary>
        MISSION_SELECT = 1,
        MISSION_OYAJI_1,
        MISSION_OYAJI_2,
        MISSION_THIEF_1,
        MISSION_THIEF_2,
        MISSION_THIEF_3,
        MISSION_RAG_1,
        MISSION_RAG_2,
        MISSION_RAG_3
    }
  

    void Awake()
    {
        this.State = 0;

        // StartCoroutine runs AssetLoad up to its first yield right here, so if the sound is
        // already loaded the first-start flag is already cleared when the skip check below reads
        // it.
        this.StartCoroutine(AssetLoad());

        if (this.NextBtn != null)
        {
            this.NextBtn.onClick.AddListener(PressNextBtn);
            // Next stays hidden until PageCtr reaches the last page.
            this.NextBtn.gameObject.SetActive(false);
        }
        if( this.SkipBtn != null)
        {
            // Skip is shown only when the tutorial was opened from the ETCMENU scene and this is
            // not the first launch.
            if (CommonUtil.Instance.accessPreViewName == CommonConst.SCENE_MST[(int)BaseBtnController.SCENES.ETCMENU] && !Scene.GameManager.Instance._isFirstTimeStart)
            {
                this.SkipBtn.SetActive(true);
            }
        }
    }

    private void Start()
    {
        _Mask.SetActive(false);
        // State is still 0 from Awake, so this shows the first page and hides LeftArrow.
        this.PageCtr();

        if (this.RightArrow != null)
        {
            this.RightArrow.onClick.AddListener(PressRight);
        }
        if (this.LeftArrow != null)
        {
            this.LeftArrow.onClick.AddListener(PressLeft);
        }
    }

    private void Update()
    {
    }

    /// <summary>
    /// 오른쪽 버튼
    /// </summary>
    void PressRight()
    {
        State++;
        // Clamp example: with 5 pages, pressing at State 4 gives 5, reset to 4; the sound below
        // still plays.
        if(State >= Page.Count - 1)
        {
            State = (short)(Page.Count - 1);
        }
        AudioManager.Instance.Play(SeName, false);
        this.PageCtr();
    }

    /// <summary>
    /// 왼쪽 버튼
    /// </summary>
    void PressLeft()
    {
        State--;
        if(State < 0)
        {
            State = 0;
        }
        AudioManager.Instance.Play(SeName, false);
        this.PageCtr();
    }

    /// <summary>
    /// 페이지 제어 메소드
    /// </summary>
    private void PageCtr()
    {
        // Only one branch of this chain runs per call, and each move changes State by one. Example
        // with 4 pages: State 3 hides RightArrow and shows Next; stepping back to 2 with IsMax set
        // shows RightArrow again and hides Next.
        if (this.State == Page.Count - 1)
        {
            this.RightArrow.gameObject.SetActive(false);
            IsMax = true;
            this.NextBtn.gameObject.SetActive(true);
        }
        else if(this.State == this.Page.Count - 2 && IsMax == true)
        {
            IsMax = false;
            this.RightArrow.gameObject.SetActive(true);
            this.NextBtn.gameObject.SetActive(false);

        }
        else if(this.State == 0)
        {
            // LeftArrow is hidden at the first page; stepping to State 1 afterwards shows it
            // again.
            this.LeftArrow.gameObject.SetActive(false);
            IsMin = true;
        }
        else if(this.State == 1 && IsMin == true)
        {
            this.LeftArrow.gameObject.SetActive(true);
        }
        // Every page other than State is deactivated, so exactly one is visible while State is
        // within the list.
        for (short i = 0; i < Page.Count; i++)
        {
            if(i == this.State)
            {
                Page[i].SetActive(true);
            }
            else
            {
                Page[i].SetActive(false);
            }
        }
        

    }

    /// <summary>
    /// 게임시작버튼
    /// </summary>
    private void PressNextBtn()
    {
        _Mask.SetActive(true);
        AudioManager.Instance.Play("SE_ok_button", false);
        this.StartCoroutine(GotoNext());
    }

    /// <summary>
    /// 씬 전환시 두루마리 닫고 엽니다
    /// </summary>
    private IEnumerator GotoNext()
    {
        FadeBase.Instance.FadeIn(1.8f);

        // iTween calls SetValue by name each frame with a value rising from 0 to 1 over 0.8 s,
        // ignoring Time.timeScale, so the door still animates while time is paused.
        var time = 0.8f;
        // 문 이동 애니메이션
        iTween.ValueTo(gameObject, iTween.Hash(
            "from", 0.0f,
            "to", 1.0f,
            "time", time,
            "onupdate", "SetValue",
            "ignoretimescale", true));

        // Polls once per frame until FadeBase reports the fade finished; the scene switch waits
        // for it.
        while (FadeBase.Instance.IsFadeIn)
        {
            yield return null;
        }

        if (!FadeBase.Instance.IsFadeIn)
        {
            // The rest of this step still runs after the tutorial is torn down; the object is gone
            // before the coroutine would resume.
            TutorialDestroy();
            // From TITLE it loads HOME, from ETCMENU it reloads ETCMENU; from any other scene the
            // tutorial is removed and no scene is loaded.
            if (CommonUtil.Instance.accessPreViewName == CommonConst.SCENE_MST[(int)BaseBtnController.SCENES.TITLE])
            {
                UnityEngine.SceneManagement.SceneManager.LoadScene(CommonConst.SCENE_MST[(int)BaseBtnController.SCENES.HOME]);
            }
            else if (CommonUtil.Instance.accessPreViewName == CommonConst.SCENE_MST[(int)BaseBtnController.SCENES.ETCMENU])
            {
                UnityEngine.SceneManagement.SceneManager.LoadScene(CommonConst.SCENE_MST[(int)BaseBtnController.SCENES.ETCMENU]);
            }          
        }
        yield return null;
    }

    /// <summary>
    /// 문 이동 애니메이션
    /// </summary>
    /// <param name="alpha">setvalue가 갖는 값</param>
    private void SetValue(float alpha)
    {
        // iTween invokes this through the onupdate name, so renaming it stops the door animation
        // without a compile error; RGB stays 1 and only alpha changes.
        Door.color = new Color(1, 1, 1, alpha);
    }

    private IEnumerator AssetLoad()
    {
        // Later launches leave the first-start flag and LoadingOn untouched.
        if (!Scene.GameManager.Instance._isFirstTimeStart)
        {
            yield break;
        }

        AudioManager.Instance.AudioSet(SeName, 0);

        // Waits each frame until AudioManager reports the sound loaded, then clears the
        // first-start flag and turns LoadingOn off.
        while (!AudioManager.Instance._isSEGet)
        {
            yield return null;
        }
        Scene.GameManager.Instance._isFirstTimeStart = false;

        FadeBase.Instance.LoadingOn = false;
    }

    /// <summary>
    /// 드래그 인지 부터 드래그 거리 설정
    /// </summary>
    /// <param name="eventData">드래그 데이터</param>
    public void OnBeginDrag(PointerEventData eventData)
    {
        _startPos = eventData.position.x;
    }

    /// <summary>
    /// 드래그 끝 넘어감
    /// </summary>
    /// <param name="eventData">드래그 데이터</param>
    public void OnEndDrag(PointerEventData eventData)
    {
        _endPos = eventData.position.x;
        // Swipes shorter than 10 pixels in x are ignored; a positive start minus end means the
        // pointer moved left, which advances. Example: start 300, end 120 gives 180, so State goes
        // up by one.
        if (Mathf.Abs(_startPos - _endPos) >= 10f)
        {

            if (_startPos - _endPos > 0f)
            {
                State++;
                // Unlike the arrow buttons, a swipe plays the sound only when the page actually
                // changes; at either end it is clamped silently.
                if(State > Page.Count-1)
                {
                    State = (short)(Page.Count - 1);
                }
                else
                {
                    AudioManager.Instance.Play(SeName, false);
                }
                PageCtr();
            }
            else
            {
                State--;
                if(State < 0)
                {
                    State = (short)(0);
                }
                else
                {
                    AudioManager.Instance.Play(SeName, false);
                }
                PageCtr();
            }
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
    }

    /// <summary>
    /// Empty, but Unity's event system sends begin-drag and end-drag only to an object implementing
    /// IDragHandler, so this handler must stay.
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {
    }
    /// <summary>
    /// 에셋 언로드
    /// </summary>
    private void AllDestroy()
    {
        // Destroys each page object, then asks Unity to unload assets no longer referenced; that
        // unload is asynchronous and not awaited here.
        for(short i = 0; i < Page.Count; i++)
        {
            Destroy(Page[i]);
        }
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// 튜토리얼 파괴
    /// </summary>
    private void TutorialDestroy()
    {
        // References are cleared before the pages go; Page is kept because AllDestroy reads it.
        this.RightArrow = null;
        this.LeftArrow = null;
        this.NextBtn = null;
        this.SkipBtn = null;
        this._Mask = null;
        this.Door = null;
        this.AllDestroy();
        // Deactivating hides the object at once and stops its coroutines at their next resume;
        // Destroy takes effect at the end of the frame.
        this.gameObject.SetActive(false);
        Destroy(this.gameObject);
    }
}
