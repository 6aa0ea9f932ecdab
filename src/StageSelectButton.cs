/*
 * Arrow and back buttons on the stage-select screen. Back plays the button sound and loads the
 * difficulty scene at once, with no fade. Next and previous find the object named
 * StageSelectManager and let it do the paging. Selecting grows the button to 1.2x and releasing
 * restores 1.0x.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using DG.Tweening;

public class StageSelectButton : MonoBehaviour, ISelectHandler, IPointerUpHandler
{
    public void BackButtonClick()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe(GlobalParams.BUTTON_SE_KEY);
        SceneManager.LoadScene("Difficult");
    }
    public void NextButtonClick()
    {
        GameObject.Find("StageSelectManager").GetComponent<StageSelectManager>().NextButton();
    }
    public void PreviousButtonClick()
    {
        GameObject.Find("StageSelectManager").GetComponent<StageSelectManager>().PreviousButton();
    }

    public void OnSelect(BaseEventData eventData)
    {
        this.transform.DOScale(new Vector3(1.2f, 1.2f), 0.025f);
    }
    public void OnPointerUp(PointerEventData eventData)
    {
        transform.DOScale(new Vector3(1.0f, 1.0f), 0.05f);
    }
}
