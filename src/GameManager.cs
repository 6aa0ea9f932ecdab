/*
 * Runs one puzzle stage. Start finds the stage's row in GlobalParams.StageDatas, spawns its
 * draggable blocks into random slots, initialises the box and wires the hint and retry buttons.
 * Update turns taps into drag calls on the touched BlockObject; when every block reports
 * InboxNoOverlap it locks input and, half a second later, captures a screenshot and shows the star
 * popup. A tap after that passes the screenshot to ResultManager and loads the result scene. Hint
 * buttons open a movie-ad dialog, and IsShowMovieAdDialog pauses input until MovieAdPresenter
 * clears it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GameManager : SingletonMonoBehaviour<GameManager>
{
    /// <summary>
    /// Set the moment the last block settles, before the delayed clear popup; from then on Update
    /// ignores drags, and RetryButton ignores clicks.
    /// </summary>
    public bool IsClear = false;
    public bool IsRectangle = false;
    /// <summary>
    /// Set when the ad dialog opens and reset by MovieAdPresenter's close button; while true,
    /// Update handles no block touches.
    /// </summary>
    public bool IsShowMovieAdDialog = false;

    [SerializeField]
    Camera mainCamera;

    [SerializeField]
    CanvasScaler canvasScaler;

    [SerializeField]
    Button hintButton;

    [SerializeField]
    Button retryButton;

    [SerializeField]
    BoxModel boxModel;

    [SerializeField]
    ParticleSystem particle;

    [SerializeField]
    Text tapScreenText;

    List<BlockObject> blocks = new List<BlockObject>();

    // StageNumberは1から始まるので注意
    public static int StageNumber = 1;
    /// <summary>
    /// Static, so these values survive the scene reload that retry does, while the instance fields
    /// are rebuilt by the fresh scene.
    /// </summary>
    public static int StageLevel = 1;

    /// <summary>
    /// Row matched by SetStageData: [0] level, [1] stage number, [2..14] up to 13 block types ended
    /// by 0, then three hint triples of type, column and row from index 15. Stays null if no row
    /// matches, and Start needs a match.
    /// </summary>
    string[] stageData;

    /// <summary>
    /// Hints left; each use lowers it, and the value at clear sets the star count.
    /// </summary>
    int hintCount = 3;

    /// <summary>
    /// Set once the clear popup is up, so the next tap opens the result scene.
    /// </summary>
    bool isShowResult = false;

    BlockObject touchBlock;

    Texture2D captureImage;

    /// <summary>
    /// Raised on every grab and passed to OnTouchDrag, so each drag call gets a larger number than
    /// the one before.
    /// </summary>
    int touchCount;

    void Awake()
    {
        // On iPhone X, a fixed orthographic size of 6 is used and the canvas is scaled by width
        // alone.
        if (!GlobalParams.IsIphoneX()) return;
        mainCamera.orthographicSize = 6f;
        canvasScaler.matchWidthOrHeight = 0f;
    }

    public void ShowHint()
    {
        // Decrement first so the sprite name shows the hints left (btn_hint_2 after the first use)
        // and the triple index below counts from zero.
        hintCount -= 1;

        // ボタンのスプライト切り替え
        Sprite btnSprite = Resources.Load<Sprite>("Textures/game/btn_hint_" + hintCount);
        hintButton.image.sprite = btnSprite;


        // ヒントオブジェクトの種類
        int blockType = int.Parse(stageData[15 + (3 * (2 - hintCount))]); // int.Parse()は文字列を数値に変換

        // ヒントオブジェクトの場所
        int posVec_x = int.Parse(stageData[16 + (3 * (2 - hintCount))]) - 1;
        int posVec_y = int.Parse(stageData[17 + (3 * (2 - hintCount))]) - 1;

        // Hintオブジェクト生成
        GameObject block = Instantiate(Resources.Load<GameObject>("block/HintObject"));

        // 各ブロックの画像を取得
        Sprite sprite = Resources.Load<Sprite>("block/" + blockType + "_image");
        block.GetComponent<SpriteRenderer>().sprite = sprite;

        var textAsset = Resources.Load<TextAsset>("csv/" + blockType + "_data"); // csvファイルを取得
        var blockDataList = new List<string[]>(Utility.CsvBlockRead(textAsset.text)); // 二次元配列で取得

        // 0除外用ループ
        foreach (string[] array in blockDataList)
        {
            // Each leading shape row whose first cell is "0" moves the target up one row, so the
            // hint lines up with the first row that holds the shape.
            if (array[0] == "0")
            {
                posVec_y -= 1; // この0を除外する

            }
            else
            {
                break;
            }
        }

        // そのままでは座標が正確ではなかったので調整
        float Adjust_X = -boxModel.MassSize.x / 2.0f;
        // The half-cell offsets and half-shape terms give the centre of the shape; with a cell
        // size of 1, column 0 and a shape 3 cells wide, x = left + (-0.5 + 0 + 1.5) = left + 1.0.
        float Adjust_Y = boxModel.MassSize.y / 2.0f;

        // 最終座標
        float pos_X = boxModel.GetLeftTopMassPos().x + Adjust_X + (boxModel.MassSize.x * posVec_x) + (boxModel.MassSize.x * blockDataList[0].Length / 2.0f); // スペース考慮
        float pos_Y = boxModel.GetLeftTopMassPos().y + Adjust_Y - (boxModel.MassSize.y * posVec_y) - (boxModel.MassSize.y * blockDataList.Count / 2.0f); // スペース非考慮

        // 生成したヒントオブジェクトの座標を調整
        block.transform.position = new Vector3(pos_X, pos_Y, 1.5f);
    }

    void Start()
    {
        // 前ステージで使われてた音を止める
        SoundManager.Instance.StopSe();

        // When sound is not muted, the in-game BGM level is set here; it drops to 0.35 and then
        // 0.2 during the clear sequence.
        if (!PrefsManager.Instance.GetSoundMute()) {
            SoundManager.Instance.volume.bgm = 0.8f;
        }

        // StageDatasのCountが0の場合、ステージデータファイルを読み込み
        if (GlobalParams.StageDatas.Count == 0)
        {
            // Only parses the stage CSV when the shared list is empty, so later loads of this
            // scene reuse it.
            TextAsset csvFile = Resources.Load("csv/stagedata") as TextAsset;
            Utility.CsvRead(csvFile.text);
        }

        // Only opens the ad dialog while hints remain; with hintCount 0 the click just plays the
        // button sound from the second subscription.
        hintButton.OnClickAsObservable().Where(_ => hintCount > 0).Subscribe(_ => {
            // ヒントボタンが押されたらムービー広告ダイアログを表示
            GameObject dialog = Resources.Load<GameObject>("Prefabs/MovieAd");
            Instantiate(dialog, canvasScaler.transform);
            IsShowMovieAdDialog = true;
        }).AddTo(this);

        // ゲーム開始時はクリアもしてないし、矩形領域にブロック配置してないのでfalse
        IsClear = IsRectangle = false;

        // ステージ画面でステージデータを修正
        SetStageData();

        // ブロックの初期化
        CreateControlBlock();

        // Boxの初期化
        boxModel.BoxInit(int.Parse(stageData[0]) - 1);

        // ステージ数文字を修正
        InitStageNumber(int.Parse(stageData[1]));

        // Passes this stage's identity on for the result scene.
        ResultManager.CurrentStage = StageNumber;
        ResultManager.CurrentLevel = StageLevel;

        // RetryButtonのクリックイベントを購読
        retryButton.OnClickAsObservable().Subscribe(_ =>
        {
            // Reloading the game scene restarts the same stage, because StageLevel and StageNumber
            // are static.
            FadeManager.Instance.LoadScene("game", 0.4f);
            SoundManager.Instance.PlaySe(GlobalParams.BUTTON_SE_KEY);
        }).AddTo(gameObject);

        // A separate subscription, so the sound plays on every hint click, even when the filtered
        // one above is skipped.
        hintButton.OnClickAsObservable().Subscribe(_ =>
        {
            SoundManager.Instance.PlaySe(GlobalParams.BUTTON_SE_KEY);
        }).AddTo(gameObject);
    }

    void Update()
    {
        // クリア結果表示後のタッチはそのまま結果画面へ
        if (Input.GetMouseButtonDown(0) && isShowResult && !IsRectangle)
        {
            // Checked before the dialog and IsClear early returns, because IsClear is already true
            // once the result is showing.
            TransitionClearResult();
        }

        if (IsShowMovieAdDialog) return;
        if (IsClear)
            return;

        // スクリーンがタッチされたかどうかのフェーズ
        GodPhase phase = GodTouch.GetPhase();
        switch (phase)
        {
            case GodPhase.Began:
                Vector3 touchPoint = Camera.main.ScreenToWorldPoint(GodTouch.GetPosition());
                Collider2D collider = Physics2D.OverlapPoint(touchPoint, 512); // あるレイヤーマスクを持つコライダー以外は空になる。
                // なにもとれていない場合
                if (collider == null) return;
                // The collider sits on a child object, so BlockObject is read from its parent.
                touchBlock = collider.transform.parent.GetComponent<BlockObject>(); // GameObject取得 → BlockObjectコンポーネント取得
                if (touchBlock == null)
                {
                    Debug.Log("Not Touch Block");
                    return;
                }
                // Counted per grab, not per frame, so a whole drag gives the same value to each
                // OnTouchDrag call.
                touchCount++;

                touchBlock.OnTouchDown();
                touchBlock.OnTouchDrag(touchCount);

                break;
            case GodPhase.Moved:
                if (touchBlock != null) {
                    touchBlock.OnTouchDrag(touchCount);
                }
                break;
            case GodPhase.Ended:
                if (touchBlock != null) {
                    touchBlock.OnTouchUp();
                    touchBlock = null;

                    // Finds any block not inside the box without overlap; one such block means the
                    // stage is not done yet.
                    var overlapBlock = blocks.FirstOrDefault (block => 
                        {return block.currentStatus != BlockObject.Status.InboxNoOverlap;});

                    if (overlapBlock != null)
                    {
                        // ブロックが置かれていないエリアにブロックが置かれている場合は処理やめ
                        return;
                    }

                    // Set at once so no more drags reach the blocks during the 500 ms wait.
                    IsClear = true;

                    // AddTo(this) ties the timer to this component, so it is dropped if the scene
                    // unloads first.
                    Observable.Timer(System.TimeSpan.FromMilliseconds(500)).Subscribe(_ =>  {
                        InitClearProcess();
                    }).AddTo(this);
                }
                break;
        }
    }

    // 結果画面へ遷移
    void TransitionClearResult()
    {
        // スクリーンショット画像を結果画面に渡す
        ResultManager.ScreenShot = captureImage;
        FadeManager.Instance.LoadScene("Result", 0.4f);
    }

    void CreateControlBlock()
    {
        List<int> posFlag = new List<int>();

        for (int k = 0; k < 13; k++)
        {
            // ブロックのタイプ取得
            int blockType = int.Parse(stageData[2 + k]);
            // ブロックのタイプが0ならブレイク
            if (blockType == 0) break;

            // オブジェクトブロック取得
            GameObject block = Instantiate(Resources.Load("block/BlockObject") as GameObject);

            // 各ブロックの画像を取得
            Sprite sprite = Resources.Load<Sprite>("block/" + blockType + "_image");
            block.GetComponent<SpriteRenderer>().sprite = sprite;

            var controller = block.GetComponent<BlockObject>();

            // posType = (k % 4) * 4 + 0..3, so each block picks from its own group of four slots
            // (k = 5 uses slots 4..7) and redraws on a clash. With at most 13 blocks, group 0 gets
            // the most, four (k = 0, 4, 8, 12), which fits its four slots.
            while (true)
            {
                // ブロックの座標作成
                int posType = (k % 4) * 4 + Random.Range(0, 4);

                // 同じ位置に既に置かれていたら作り直す
                if (posFlag.Contains(posType))
                {
                    continue;
                }
                else
                {
                    posFlag.Add(posType);
                    controller.ControlBlockInit(posType, blockType);
                    break;
                }
            }
            blocks.Add(controller);
        }
    }

    void InitClearProcess()
    {
        SoundManager.Instance.volume.bgm = 0.35f;

        // Runs as a coroutine so the capture can wait for the frame to finish drawing.
        StartCoroutine("LoadScreenShot");
    }

    IEnumerator LoadScreenShot()
    {
        // ReadPixels reads the current render target, so it waits until this frame has been drawn.
        yield return new WaitForEndOfFrame();

        if (GlobalParams.IsIphoneX())
        {
            // Keeps a band of the board: on a 1080x1920 screen outside iPhone X, the texture is
            // 1080x1075 and reading starts at y = 620.
            captureImage = new Texture2D((int)(Screen.width * 1.0f), (int)(Screen.height * 0.47f));
            captureImage.ReadPixels(new Rect(0, (int)(Screen.height * 0.351f), Screen.width, (int)(Screen.height * 1.3f)), 0, 0);
        }
        else
        {
            captureImage = new Texture2D((int)(Screen.width * 1.0f), (int)(Screen.height * 0.56f));
            captureImage.ReadPixels(new Rect(0, (int)(Screen.height * 0.323f), Screen.width, (int)(Screen.height * 1.5f)), 0, 0);
        }
        // Apply uploads the pixels that were read so Sprite.Create shows them.
        captureImage.Apply();

        ShowClearScreen();
    }

    void ShowClearScreen()
    {
        // Set first so the next tap in Update goes to the result scene.
        isShowResult = true;

        var star3Img = GameObject.Find("icon_star_off_3").GetComponent<SpriteRenderer>();
        var star2Img = GameObject.Find("icon_star_off_2").GetComponent<SpriteRenderer>();
        var star1Img = GameObject.Find("icon_star_off_1").GetComponent<SpriteRenderer>();
        var star3OnImg = GameObject.Find("icon_star_on_3").GetComponent<Transform>();
        var star2OnImg = GameObject.Find("icon_star_on_2").GetComponent<Transform>();
        var star1OnImg = GameObject.Find("icon_star_on_1").GetComponent<Transform>();
        var basePopImg = GameObject.Find("base_popup").GetComponent<SpriteRenderer>();
        var imgPopImg = GameObject.Find("img_popup").GetComponent<SpriteRenderer>();
        var frameScreenshotImg = GameObject.Find("frame_screenshot").GetComponent<SpriteRenderer>();
        var screenshotImg = GameObject.Find("screenshot").GetComponent<SpriteRenderer>();
        var clearText = GameObject.Find("clear_text").GetComponent<Text>();

        Sprite screenShot = Sprite.Create(captureImage, new Rect(0, 0, captureImage.width, captureImage.height), new Vector2(0.5f, 0.5f));

        screenshotImg.sprite = screenShot;
        // Scales the screenshot sprite to 98% of the frame sprite's size on each axis, whatever
        // the screen resolution.
        screenshotImg.transform.localScale = new Vector3(frameScreenshotImg.sprite.rect.width / screenShot.rect.width * 0.98f, frameScreenshotImg.sprite.rect.height / screenShot.rect.height * 0.98f);

        star1Img.enabled = true;
        star2Img.enabled = true;
        star3Img.enabled = true;
        basePopImg.enabled = true;
        imgPopImg.enabled = true;
        frameScreenshotImg.enabled = true;
        screenshotImg.enabled = true;
        clearText.enabled = true;
        tapScreenText.enabled = true;

        // DOTween
        DOTween.ToAlpha(() => star1Img.color, color => star1Img.color = color, 1f, 0.2f);
        DOTween.ToAlpha(() => star2Img.color, color => star2Img.color = color, 1f, 0.2f);
        DOTween.ToAlpha(() => star3Img.color, color => star3Img.color = color, 1f, 0.2f);
        DOTween.ToAlpha(() => basePopImg.color, color => basePopImg.color = color, 1f, 0.2f);
        DOTween.ToAlpha(() => imgPopImg.color, color => imgPopImg.color = color, 1f, 0.2f);
        DOTween.ToAlpha(() => frameScreenshotImg.color, color => frameScreenshotImg.color = color, 1f, 0.2f);
        DOTween.ToAlpha(() => clearText.color, color => clearText.color = color, 1f, 0.2f);
        DOTween.ToAlpha(() => screenshotImg.color, color => screenshotImg.color = color, 1f, 0.2f);
        DOTween.ToAlpha(() => tapScreenText.color, color => tapScreenText.color = color, 1f, 0.2f);

        // Stars by hints left: 3 gives 3 stars, 2 gives 2, and 1 or 0 gives 1.
        int additionalStarNum = 3;
        if (hintCount <= 1)
        {
            additionalStarNum = 1;
        }
        else if (hintCount == 2)
        {
            additionalStarNum = 2;
        }

        ClearStarAnims(star1OnImg, 0.2f);
        if (additionalStarNum >= 2)
        {
            ClearStarAnims(star2OnImg, 0.4f);
        }
        if (additionalStarNum >= 3)
        {
            ClearStarAnims(star3OnImg, 0.6f);
        }

        particle.Play();

        // ステージクリア情報を保存
        string levelStageKey = "LEVEL_" + StageLevel + "_" + StageNumber + "_KEY";
        var saveStar = PlayerPrefs.GetInt(levelStageKey, 0);
        // Only a better result is saved: a stage saved at 1 star and cleared with 3 adds 2 to
        // TotalGetStars before the score is reported.
        if (additionalStarNum > saveStar)
        {
            GlobalParams.TotalGetStars += (additionalStarNum - saveStar);
            RankingUtility.ReportScore(GlobalParams.TotalGetStars);
            PlayerPrefs.SetInt(levelStageKey, additionalStarNum);
            PlayerPrefs.Save();
        }

        SoundManager.Instance.volume.bgm = 0.2f;
    }

    void ClearStarAnims(Transform star, float delay)
    {
        // Grows each star to 1.1 while turning it 105° from its current angle, then settles it at
        // 0.9. Callers stagger the delay 0.2 s per star.
        float currentAngle = star.localEulerAngles.z;
        Sequence seq = DOTween.Sequence()
            .Append(
                star.DOScale(new Vector3(1.1f, 1.1f), 0.2f).SetDelay(delay).SetEase(Ease.Linear)
            ).Join(
                star.DORotate(new Vector3(0f, 0f, currentAngle - 105f), 0.2f, RotateMode.Fast).SetEase(Ease.Linear)
            ).Append(
                star.DOScale(new Vector3(0.9f, 0.9f), 0.05f).SetEase(Ease.Linear)
            );
        seq.Play();
        // The sound and vibration use the same delay, so each one fires when its star begins to
        // animate.
        DOVirtual.DelayedCall(delay, () =>
        {
            SoundManager.Instance.PlaySe(GlobalParams.STAR_SE_KEY);

            Vibration.WeakVibration();
        });
    }

    void SetStageData()
    {
        foreach (string[] data in GlobalParams.StageDatas) {
            // Skips blank or one-cell rows, such as an empty last CSV line.
            if (data.Length <= 1) continue;

            if (data[0] != StageLevel.ToString() || data[1] != StageNumber.ToString()) continue;
            // The first row matching both level and stage wins.
            stageData = data;
            break;
        }
    }

    void InitStageNumber(int number)
    {
        GameObject stageNodeObj = GameObject.Find("StageNumberText");
        Text stageNumberText = stageNodeObj.GetComponent<Text>();

        // Adds the level's base offset: with number 5 and a base of 20 the text reads STAGE25.
        stageNumberText.text = "STAGE" + (number + GlobalParams.BaseStageNum[StageLevel - 1]);
    }
}
