/*
 * Retry button that only works while the stage is neither cleared nor in the IsRectangle state.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;
using DG.Tweening;

public class RetryButton : MonoBehaviour, ISelectHandler, IPointerUpHandler
{
    public void OnClick()
    {
        var gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
        if (gameManager.IsClear || gameManager.IsRectangle)
            return;

        FadeManager.Instance.LoadScene("game", 0.2f);
    }


    public void OnSelect(BaseEventData eventData)
    {
        var gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
        if (gameManager.IsClear || gameManager.IsRectangle)
            return;

        SoundManager.Instance.PlaySe(GlobalParams.BUTTON_SE_KEY);
        // Selecting it plays a sound and scales it to 1.3.
        transform.DOScale(new Vector3(1.3f, 1.3f), 0.025f);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // Releasing the pointer always scales it back to 1.0, even when the state check blocked
        // the grow.
        transform.DOScale(new Vector3(1.0f, 1.0f), 0.05f);
    }
}
