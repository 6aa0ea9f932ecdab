/*
 * Hides its own Image and Button in Start, so the button is invisible and its Button component is
 * off. OnClick opens the platform leaderboard through RankingUtility. Selecting plays the button
 * sound and grows it to 1.3x, and releasing the pointer shrinks it back to 1.0x.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using DG.Tweening;

/// <summary>
/// ゲームセンターボタンを管理するクラス。
/// </summary>
public class GameCenterButton : MonoBehaviour, ISelectHandler, IPointerUpHandler
{
    private void Start()
    {
        GetComponent<Image>().enabled = false;
        GetComponent<Button>().enabled = false;

    }
    public void OnClick()
    {
        RankingUtility.ShowLeaderboardUI();
    }
    public void OnSelect(BaseEventData eventData)
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe(GlobalParams.BUTTON_SE_KEY);
        this.transform.DOScale(new Vector3(1.3f, 1.3f), 0.025f);
    }
    public void OnPointerUp(PointerEventData eventData)
    {
        transform.DOScale(new Vector3(1.0f, 1.0f), 0.05f);
    }
}
