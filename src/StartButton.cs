/*
 * On click, loads the difficulty scene directly with no fade. Selecting plays the button sound and
 * grows the button to 1.15x, and releasing shrinks it back to 1.0x.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;


/// <summary>
/// スタートボタンを管理するクラス。
/// </summary>
public class StartButton : MonoBehaviour, ISelectHandler, IPointerUpHandler
{
    public void OnClick()
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene("Difficult");
    }

    public void OnSelect(BaseEventData eventData)
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe(GlobalParams.BUTTON_SE_KEY);
        this.transform.DOScale(new Vector3(1.15f, 1.15f), 0.025f);
    }
    public void OnPointerUp(PointerEventData eventData)
    {
        transform.DOScale(new Vector3(1.0f, 1.0f), 0.05f);
    }
}
