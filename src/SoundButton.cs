/*
 * Toggles the saved mute setting. The button's sprite comes from Resources and shows the current
 * state, on Start and after every click. Selecting grows it to 1.3x and releasing shrinks it back,
 * with no sound of its own on select.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using DG.Tweening;

/// <summary>
/// サウンドボタンを管理するクラス。
/// </summary>
public class SoundButton : MonoBehaviour, ISelectHandler, IPointerUpHandler
{
    private void Start()
    {
       SetButtonImage();
    }

    public void OnClick()
    {
        // Flips the stored flag first, then copies it into SoundManager, so the click sound on the
        // next line already follows the new setting.
        SingletonMonoBehaviour<PrefsManager>.Instance.SetSoundMute(!SingletonMonoBehaviour<PrefsManager>.Instance.GetSoundMute());
        SingletonMonoBehaviour<SoundManager>.Instance.volume.mute = SingletonMonoBehaviour<PrefsManager>.Instance.GetSoundMute();
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe(GlobalParams.BUTTON_SE_KEY);
        SetButtonImage();
    }

    private void SetButtonImage()
    {
        // The target is found by the name "SoundButton", not taken from this component's own
        // object, so it only works while an active object has that name.
        string image = SingletonMonoBehaviour<PrefsManager>.Instance.GetSoundMute() ? "Textures/Title/btn_sound_off" : "Textures/Title/btn_sound_on";
        Sprite sprite = Resources.Load<Sprite>(image);
        Button button = GameObject.Find("SoundButton").GetComponent<Button>();
        button.GetComponent<Image>().sprite = sprite;
    }
    public void OnSelect(BaseEventData eventData)
    {
        this.transform.DOScale(new Vector3(1.3f, 1.3f), 0.025f);
    }
    public void OnPointerUp(PointerEventData eventData)
    {
        transform.DOScale(new Vector3(1.0f, 1.0f), 0.05f);
    }
}
