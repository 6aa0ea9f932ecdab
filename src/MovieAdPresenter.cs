/*
 * Runs the movie-ad dialog that GameManager opens for a hint. Watching mutes the BGM and starts a
 * rewarded video, and closing clears GameManager's flag so touch input resumes.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class MovieAdPresenter : MonoBehaviour
{
    [SerializeField]
    private Button movieAdButton;

    [SerializeField]
    private Button closeButton;

    // Use this for initialization
    void Start()
    {
        movieAdButton.OnClickAsObservable().Subscribe(_ =>
        {
            SoundManager.Instance.PlaySe(GlobalParams.BUTTON_SE_KEY);
            SoundManager.Instance.volume.bgm = 0f;

            AdManager.Instance.ShowRewardedVideo();

            // IsShowMovieAdDialog is not reset here, so GameManager keeps ignoring touches after
            // this path.
            Destroy(gameObject);
        }).AddTo(gameObject);

        closeButton.OnClickAsObservable().Subscribe(_ =>
        {
            SoundManager.Instance.PlaySe(GlobalParams.BUTTON_SE_KEY);

            GameManager.Instance.IsShowMovieAdDialog = false;
            Destroy(gameObject);
        }).AddTo(gameObject);
    }
}
