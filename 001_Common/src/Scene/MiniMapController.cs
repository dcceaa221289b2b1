/*
 * Switches a mini map between reduced and full scale on each press. OnPointerDown flips the
 * direction and restarts ScallChangeMiniMap, which steps the scale by 0.1 each frame and stops at
 * 0.6 or 1.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Scene
{
    public class MiniMapController : MonoBehaviour, IPointerDownHandler
    {
        bool _isChange;

        [SerializeField]
        RectTransform _miniMap;

        float _minScale = 0.6f;
        float _maxScale = 1f;

        void OnDestroy()
        {
            _miniMap = null;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // クリックする度に拡大縮小
            _isChange = !_isChange;
            // Stops any running step chain, so a quick second press reverses direction and two
            // chains never run at once.
            StopAllCoroutines();
            StartCoroutine(ScallChangeMiniMap());
        }

        /// <summary>
        /// ミニマップのスケールチェンジ
        /// </summary>
        /// <returns></returns>
        IEnumerator ScallChangeMiniMap()
        {
            // Example: shrinking from 1 goes through 0.9, 0.8 and 0.7 to 0.6 over four frames, and
            // then the clamp and the bound check end the chain.
            _miniMap.localScale += _isChange ? new Vector3(0.1f, 0.1f, 0) : -new Vector3(0.1f, 0.1f, 0);
            // 値の制限
            _miniMap.localScale = new Vector2(Mathf.Clamp(_miniMap.localScale.x, _minScale, _maxScale), Mathf.Clamp(_miniMap.localScale.y, _minScale, _maxScale));

            // 値に到達した場合
            if (Mathf.Approximately(_miniMap.localScale.x, _minScale) || Mathf.Approximately(_miniMap.localScale.x, _maxScale))
            {
                if (Mathf.Approximately(_miniMap.localScale.y, _minScale) || Mathf.Approximately(_miniMap.localScale.x, _maxScale))
                {
                    // 終了
                    yield break;
                }
            }

            // 描画終了まで待機
            yield return new WaitForEndOfFrame();
            // Each step starts the next step as a new coroutine; StopAllCoroutines in
            // OnPointerDown is what breaks this chain.
            StartCoroutine(ScallChangeMiniMap());
        }
    }
}
