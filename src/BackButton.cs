/*
 * Back button for a stage screen. Clicking it plays the game BGM and fades to StageSelect over
 * half a second. Selecting it plays a click sound and enlarges it, and pointer-up shrinks it back.
 * Click and select both do nothing while the GameManager reports IsClear or IsRectangle.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class BackButton : MonoBehaviour, ISelectHandler, IPointerUpHandler {
    public void OnClick() {
        var gm = GameObject.Find("GameManager").GetComponent<GameManager>();
        if (gm.IsClear || gm.IsRectangle) return;
        SingletonMonoBehaviour<SoundManager>.Instance.PlayBgm(GlobalParams.BGM_GAME_KEY);
        FadeManager.Instance.LoadScene("StageSelect", 0.5f);
    }

    public void OnSelect(BaseEventData eventData) {
        var gm = GameObject.Find("GameManager").GetComponent<GameManager>();
        if (gm.IsClear || gm.IsRectangle) return;
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe(GlobalParams.BUTTON_SE_KEY);
        // The quick 0.025 s grow plays against the slower 0.05 s shrink run by OnPointerUp.
        transform.DOScale(new Vector3(1.3f, 1.3f), 0.025f);
    }

    public void OnPointerUp(PointerEventData eventData) {
        transform.DOScale(new Vector3(1.0f, 1.0f), 0.05f);
    }
}
