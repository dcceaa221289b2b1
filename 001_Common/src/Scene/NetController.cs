/*
 * Flies a thrown net from its spawn point to the cursor, then catches characters or pulls them in.
 * Update moves and shrinks the net along quadratic Bézier curves, faster with a higher charge
 * value. When both axes arrive, it enables the collider and starts DeleteNet for a normal net or
 * DrawUpChara for a magnet. OnTriggerEnter2D handles each character hit: a normal net captures
 * oyaji and mobs, updating the score and mission count outside the tutorial, while a magnet pulls
 * oyaji toward itself. Net sprites come from the static _skillSprites table, which Reset clears.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Common;
using Common.DataAccess;

namespace Scene
{
    public class NetController : MonoBehaviour
    {
        /** 各ネットのフォルダ名 */
        public static string _changeImgName = null;

        /** ネット画像 */
        public static Dictionary<string, Sprite[]> _skillSprites = new Dictionary<string, Sprite[]>();

        /** ネットが捕らえられた回数 */
        const int NET_GATHER_TIME = 10;
        /** 吸い込み速度値 */
        const float INJECTION_SPEED = 1.5f;

        /** 捕らえた時SEのパス */
        string _captureAudioPath;

        /// <summary>
        /// Key into _skillSprites chosen by setImg or setSkinImg; a capture or magnet landing reads
        /// index 1 of this entry.
        /// </summary>
        string _selectNetImgName;

        Transform _charaObj = null;

        Transform _netObj = null;

        Transform _net = null;

        /// <summary>
        /// Landing point, fixed in Start: the cursor's local position plus the _corsorPos offset.
        /// </summary>
        Vector3 corsorPos = Vector3.zero;

        Vector2 _corsorPos = Vector2.zero;

        // エレメントの開始位置
        Vector2 startPos = Vector2.zero;
        // エレメントの方向
        Vector2 directionPos = Vector2.zero;
        // エレメントの終了位置
        Vector2 endPos = Vector2.zero;

        // エレメントの開始位置
        Vector2 startScale = Vector2.zero;
        // エレメントの方向
        Vector2 directionScale = Vector2.zero;
        // エレメントの終了位置
        Vector2 endScale = Vector2.zero;

        /// <summary>
        /// Each axis flag clears when that axis reaches the cursor, and Update does nothing once
        /// both are clear.
        /// </summary>
        bool moveXflg = true;
        bool moveYflg = true;
        /// <summary>
        /// Set on the first capture, so the capture sprite, scale, effect and sound run only once
        /// per net.
        /// </summary>
        bool isCapture = false;

        /// <summary>
        /// prePosY holds the previous frame's height, so Update can tell when the net starts to
        /// descend.
        /// </summary>
        float defPosY;
        float prePosY;

        public enum _NET_ACTION
        {
            NORMAL = 0,
            MAGNET,
        }
        _NET_ACTION _actionCategory;

        // 魅力アニメ終了まで待機時間
        float _skillWaitTime;

        public _NET_ACTION _setActionCategory
        {
            set
            {
                _actionCategory = value;
            }
        }

        /// <summary>
        /// 捕らえた時SE
        /// </summary>
        public string _setCaptureAudioPath
        {
            set
            {
                _captureAudioPath = value;
            }
        }



        /// <summary>
        /// カーソルの座標を指定する
        /// </summary>
        public Vector2 _setCorsorPos
        {
            set
            {
                _corsorPos = value;
            }
        }

        /// <summary>
        /// 魅力アニメ終了までの待機時間を指定する
        /// </summary>
        public float _setSkillWaitTime
        {
            set
            {
                _skillWaitTime = value;
            }
        }

        /// <summary>
        /// 押した時間を指定する
        /// </summary>
        float _chargeFillValue;
        /// <summary>
        /// Read every frame by Update to speed up the flight.
        /// </summary>
        public float _setFillValue
        {
            set
            {
                _chargeFillValue = value;
            }
        }

        void Awake()
        {
            _netObj = transform;
          
            // The collider stays off during the flight, so nothing is caught before the net lands;
            // Update turns it on at arrival.
            gameObject.GetComponent<BoxCollider2D>().enabled = false;

            _net = _netObj.FindChild("NetImage").transform;
        }

        void Start()
        {
            // Reads _corsorPos here, so _setCorsorPos must be assigned before Start runs.
            corsorPos = MainManager.GetMainManager()._getCursorObj.localPosition + (Vector3)_corsorPos;

            // Scale path: starts one unit larger than the current scale, bends toward 0.3 smaller
            // and ends 0.5 smaller. With a scale of 1, the net shrinks from 2 toward 0.5.
            Vector2 def = _netObj.localScale;
            // Position path: starts at the current position, bows toward a point 70 right of and
            // 150 above the landing point, and ends on the landing point.
            defPosY = prePosY = _netObj.localPosition.y;

            // エレメントの開始位置
            startPos = new Vector2(_netObj.localPosition.x, defPosY);
            // エレメントの方向
            directionPos = new Vector2(corsorPos.x + 70, corsorPos.y + 150);
            // エレメントの終了位置
            endPos = new Vector2(corsorPos.x, corsorPos.y);

            // エレメントの開始位置
            startScale = new Vector2(def.x + 1, def.y + 1);
            // エレメントの方向
            directionScale = new Vector2(def.x - 0.3f, def.y - 0.3f);
            // エレメントの終了位置
            endScale = new Vector2(def.x - 0.5f, def.y - 0.5f);
        }

        /// <summary>
        /// 経過時間
        /// </summary>
        float time = 0;
        bool droppingFlg = false;

        void Update()
        {
            if (moveXflg || moveYflg)
            {
                Vector3 nowPos = _netObj.localPosition;
                Vector3 nowScale = _netObj.localScale;

                // A higher charge makes time run faster: the factor is 1 + 1.5 × charge / 0.7. A
                // charge of 0.7 advances time 2.5 times as fast, and a charge of 0 leaves it at
                // normal speed.
                time += Time.deltaTime * (1 + (INJECTION_SPEED * _chargeFillValue) / 0.7f);

                if (moveXflg)
                {
                    // Quadratic Bézier: at time 0.5, x is 0.25 × start + 0.5 × control + 0.25 ×
                    // end. Time is not capped at 1, so x is snapped onto the cursor's x once its
                    // magnitude reaches the cursor's.
                    nowPos.x = (Mathf.Pow((1 - time), 2) * startPos.x) + (2 * (1 - time) * time * directionPos.x) + (Mathf.Pow(time, 2) * endPos.x);

                    if (Mathf.Abs(nowPos.x) >= Mathf.Abs(corsorPos.x))
                    {
                        nowPos.x = corsorPos.x;
                        moveXflg = false;
                    }
                }

                if (moveYflg)
                {
                    // The same curve gives y. The stop check runs before droppingFlg is updated,
                    // so y can stop at the cursor only on a frame after a downward step has been
                    // seen.
                    nowPos.y = (Mathf.Pow((1 - time), 2) * startPos.y) + (2 * (1 - time) * time * directionPos.y) + (Mathf.Pow(time, 2) * endPos.y);

                    if (droppingFlg && nowPos.y <= corsorPos.y)
                    {
                        nowPos.y = corsorPos.y;
                        moveYflg = false;
                    }

                    if (prePosY > nowPos.y)
                    {
                        droppingFlg = true;
                    }
                    prePosY = nowPos.y;                }

                _netObj.localPosition = nowPos;

                // Both flags are clear on this frame only, because Update skips all work
                // afterward, so the end coroutine starts exactly once.
                if (!moveXflg && !moveYflg)
                {
                    gameObject.GetComponent<BoxCollider2D>().enabled = true;
                    transform.localPosition += Vector3.forward;

                    switch (_actionCategory)
                    {
                        case _NET_ACTION.NORMAL:
                            StartCoroutine(DeleteNet());
                            break;
                        case _NET_ACTION.MAGNET:
                            StartCoroutine(DrawUpChara());
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    // Scale follows its own curve with the same time and stops changing on the
                    // arrival frame.
                    nowScale.x = (Mathf.Pow((1 - time), 2) * startScale.x) + (2 * (1 - time) * time * directionScale.x) + (Mathf.Pow(time, 2) * endScale.x);
                    nowScale.y = (Mathf.Pow((1 - time), 2) * startScale.y) + (2 * (1 - time) * time * directionScale.y) + (Mathf.Pow(time, 2) * endScale.y);

                    _netObj.localScale = nowScale;
                }
            }
        }

        /// <summary>
        /// 当たった瞬間に呼ばれます
        /// </summary>
        /// <param name="obj">Object.</param>
        void OnTriggerEnter2D(Collider2D obj)
        {
            // オヤジ・モブ以外の衝突を無視する
            if (obj.gameObject.layer != LayerMask.NameToLayer("OyajiLayer") &&obj.gameObject.layer != LayerMask.NameToLayer ("MobLayer"))
            {
                return;
            }

            // Remembers the most recent character hit.
            _charaObj = obj.transform;

            switch (_actionCategory)
            {
                case _NET_ACTION.NORMAL:
                    // Turning off the character's collider keeps it from triggering this net
                    // again.
                    obj.GetComponent<Collider2D>().enabled = false;

                    MainManager mango = MainManager.GetMainManager();
                    if(obj.gameObject.layer == LayerMask.NameToLayer ("OyajiLayer"))
                    {
                        OyajiParam oyaji = _charaObj.GetComponent<OyajiController>().OyajiCapture();

                        // ボイスSE
                        StartCoroutine(AudioManager.Instance.PlayCharaSE(oyaji.voice, obj.gameObject, 5));

                        // Score and mission updates are skipped while the tutorial manager is
                        // enabled.
                        if(!mango._getTutorialManager.enabled)
                        {
                            // The score text is parsed with thousands separators and written back
                            // with them. Example: "1,200" plus a rare value of 50 becomes "1,250".
                            mango._getScoreText.text = (int.Parse(mango._getScoreText.text, System.Globalization.NumberStyles.AllowThousands) + int.Parse(oyaji.rare.ToString(), System.Globalization.NumberStyles.AllowThousands)).ToString("N0");

                            MainManager._setOyajiCaptureInfo = oyaji;

                            // Mission category 0 counts captures of the oyaji whose id matches
                            // targetId.
                            if(MainManager._getMissionData.category == 0)
                            {
                                if(MainManager._getMissionData.targetId == obj.GetComponent<OyajiController>()._getOyajiData.id)
                                {
                                    MainManager._addCaptureCnt = 1;
                                    MainManager.GetMainManager().SetCaptureNum();
                                }
                            }
                        }
                    }
                    else
                    {
                        MobuParam mob = _charaObj.GetComponent<MobController>().MobCapture();

                        // ボイスSE
                        StartCoroutine(AudioManager.Instance.PlayCharaSE(mob.voice, obj.gameObject, 0));

                        if(!mango._getTutorialManager.enabled)
                        {
                            mango._getScoreText.text = (int.Parse(mango._getScoreText.text, System.Globalization.NumberStyles.AllowThousands) + 1).ToString("N0");

                            MainManager._setMobCaptureInfo = mob;

                            // Mission category 1 counts a mob capture only when targetId is -1.
                            if(MainManager._getMissionData.category == 1)
                            {
                                if(MainManager._getMissionData.targetId == -1)
                                {
                                    MainManager._addCaptureCnt = 1;
                                    MainManager.GetMainManager().SetCaptureNum();
                                }
                            }
                        }
                    }

                    // The character becomes a child of the net and keeps its world position, so
                    // DeleteNet later finds it among the net's children and it is destroyed with
                    // the net.
                    _charaObj.SetParent(_netObj, true);

                    AnimationController.MoveTo(obj.gameObject, 10f, true, null, 0f, 0f);
                    AnimationController.ScaleTo(obj.gameObject, 0.1f, 0.1f, 10f);

                    if(!isCapture)
                    {
                        // Switches to the capture sprite at index 1 of the selected skin.
                        _net.GetComponent<SpriteRenderer>().sprite = _skillSprites[_selectNetImgName][1];
                        AnimationController.ScaleTo(gameObject, .5f, .5f, 10f, null, true);
                        _netObj.FindChild("Effect/CaptureEffect").GetComponent<ParticleSystem>().Play();

                        AudioManager.Instance.Play(_captureAudioPath);
                        isCapture = true;
                    }
                    break;

                case _NET_ACTION.MAGNET:

                    // モブには効果がない
                    if (obj.gameObject.layer == LayerMask.NameToLayer ("OyajiLayer"))
                    {
                        // Only oyaji are pulled, toward the net's local position; mobs are left
                        // unaffected.
                        AnimationController.MoveTo(
                            obj.gameObject,
                            10f,
                            true,
                            null,
                            _netObj.localPosition.x,
                            _netObj.localPosition.y
                        );
                    }

                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// スキンによる画像の差し替え
        /// </summary>
        public IEnumerator setSkinImg(string img)
        {
            // Polls each frame while CommonUtil.IsEmpty reports the entry for img as empty, then
            // shows that entry's index 0 sprite.
            while (CommonUtil.IsEmpty (_skillSprites, img))
            {
                yield return null;
            }

            _selectNetImgName = img;
            _net.GetComponent<SpriteRenderer>().sprite = _skillSprites[img][0];
        }

        /// <summary>
        /// 初期画像の差し替え
        /// </summary>
        public void setImg(string img)
        {
            // Unlike setSkinImg, this does not wait, so the entry for img must already be in
            // _skillSprites.
            _selectNetImgName = img;
            _net.GetComponent<SpriteRenderer>().sprite = _skillSprites[img][0];
        }

        /// <summary>
        /// 投げたネット削除
        /// </summary>
        public IEnumerator DeleteNet()
        {
            yield return new WaitForSeconds(0.1f);

            // After a short delay, the collider is turned off so no more characters are caught.
            _netObj.GetComponent<Collider2D>().enabled = false;

            foreach (Transform child in _netObj.transform)
            {
                // モブなら投げる
                if (child.gameObject.layer == LayerMask.NameToLayer ("MobLayer"))
                {
                    // Captured mobs are children of the net, and ActionReset takes back any paint
                    // ball they have out.
                    child.GetComponent<PaintBallController>().ActionReset();
                }
            }

            yield return new WaitForSeconds(1.0f);

            foreach (Transform child in _netObj.transform)
            {
                // Children, including captured characters, are hidden before the net is
                // deactivated and destroyed.
                child.gameObject.SetActive(false);
            }

            _netObj.gameObject.SetActive(false);
            Destroy (_netObj.gameObject);
        }

        /// <summary>
        /// 捕らえたキャラを引き寄せる
        /// </summary>
        public IEnumerator DrawUpChara()
        {
            // Widens the collider to 800×800, so oyaji that enter it trigger the MAGNET branch of
            // OnTriggerEnter2D and are pulled in.
            _netObj.GetComponent<BoxCollider2D>().size = new Vector2 (800f, 800f);
            AudioManager.Instance.Play("SE_magnet");

            _net.GetComponent<SpriteRenderer>().sprite = _skillSprites[_selectNetImgName][1];

            Animator anime = _net.GetComponent<Animator>();

            // 吸引エフェクト追加
            CommonUtil.Instance.SetChild(_net.gameObject, Resources.Load<GameObject>("Prefab/UI/Main/Skill/Magnet")).transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
            // Rebind restarts the animator with the newly assigned magnet controller.
            anime.runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>("Animation/MagnetAnimation");
            anime.Rebind();

            // _skillWaitTime sets how long the magnet stays before the net is removed.
            yield return new WaitForSeconds (_skillWaitTime);

            _netObj.gameObject.SetActive(false);
            Destroy (_netObj.gameObject);
        }

        void OnDestroy()
        {
            _charaObj = null;
            _netObj = null;
            _net = null;
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        public static void Reset()
        {
            // Clears static state shared by every net, including the sprite table that setSkinImg
            // waits on.
            _changeImgName = null;
            _skillSprites.Clear();
        }
    }
}
