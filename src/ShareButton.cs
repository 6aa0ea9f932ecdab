/*
 * On click, encodes ResultManager.ScreenShot to PNG and hands the bytes, their length and a
 * message led by ResultManager.CurrentStage to the social share plugin. Selecting plays the button
 * sound and grows it to 1.3x; releasing shrinks it back.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using SocialConnector;

/// <summary>
/// 共有ボタン
/// </summary>
public class ShareButton : MonoBehaviour, ISelectHandler, IPointerUpHandler
{
    public void OnClick()
    {
        int stage = ResultManager.CurrentStage;
        // ScreenShot starts as null and must hold a texture before this runs.
        byte[] data = ResultManager.ScreenShot.EncodeToPNG();
        SocialConnector.SocialConnector.Share(stage + "すてーじクリア！このアプリ意外とハマる #スッキリ 【ios】 https://itunes.apple.com/jp/app/id1445190598 【Android】 http://play.google.com/store/apps/details?id=com.telsaro.sukkiri", string.Empty, data, data.Length);
    }
    public void OnSelect(BaseEventData eventData)
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe(GlobalParams.BUTTON_SE_KEY);
        transform.DOScale(new Vector3(1.3f, 1.3f), 0.025f);
    }
    public void OnPointerUp(PointerEventData eventData)
    {
        transform.DOScale(new Vector3(1.0f, 1.0f), 0.05f);
    }
}
