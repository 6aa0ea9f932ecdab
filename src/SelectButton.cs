/*
 * Difficulty button. Its GameObject name selects level 1–7, falling back to 1 for other names, and
 * passes it to DifficultManager.ReleaseCheck, which decides whether it opens. Selecting plays a
 * click sound and grows it to 1.2×, and pointer-up shrinks it back. BackButtonClick loads Title
 * directly.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SelectButton : MonoBehaviour, ISelectHandler, IPointerUpHandler {
    public void OnClick() {
        int difficulty = 1;
        switch (this.name) {
            case "EasyButton" :
                difficulty = 1;
                break;
            case "NormalButton" :
                difficulty = 2;
                break;
            case "HardButton" :
                difficulty = 3;
                break;
            case "SuperButton" :
                difficulty = 4;
                break;
            case "SpecialButton" :
                difficulty = 5;
                break;
            case "GodButton" :
                difficulty = 6;
                break;
            case "UltimateButton" :
                difficulty = 7;
                break;
        }

        // Looked up by name on each click, so the scene needs an object named DifficultManager.
        GameObject.Find("DifficultManager").GetComponent<DifficultManager>().ReleaseCheck(difficulty);
    }

    public void BackButtonClick() {
        SceneManager.LoadScene("Title");
    }

    public void OnSelect(BaseEventData eventData) {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe(GlobalParams.BUTTON_SE_KEY);
        transform.DOScale(new Vector3(1.2f, 1.2f), 0.025f);
    }

    public void OnPointerUp(PointerEventData eventData) {
        transform.DOScale(new Vector3(1.0f, 1.0f), 0.05f);
    }
}
