/*
 * Dims the screen around one UI widget for a tutorial step, leaving a hole over it, and can add a
 * pointing hand, a swipe animation and a hint text. ShowTutoMask sizes the central masked panel to
 * the widget, then UpdateSidePanels stretches four dark panels over the rest of the area, and one
 * DOTween colour tween fades all five panels together. The show and hide tweens, including the
 * delayed start, are targeted at this component, so each new show or hide kills whatever was still
 * pending. Hands and widgets are tracked in one list that DeleteAllHands empties, and the swipe
 * instance is kept in its own field.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// Black & transparent tutorial Panel
/// </summary>
public class TutorialMask : MonoBehaviour 
{
    /// <summary>
    /// Where SetHintText places the hint: Inside writes to the text field in the panel, and every
    /// other value writes to the floating text and sets its anchored y.
    /// </summary>
    public enum HintTextPosition
    {
        Inside, // child of Panel
        Top, // Top of the screen
        Bottom, // Bottom of the screen
        Middle, // In the middle of the screen
        Relative, // Relative to mask's center
    }

    public int                  FakeParamForTween; ///!\ DO NOT REMOVE /!\ (So called uggly fix)
    [SerializeField] RectTransform _topPanel       = null;
    [SerializeField] RectTransform _bottomPanel    = null;
    [SerializeField] RectTransform _leftPanel      = null;
    [SerializeField] RectTransform _rightPanel     = null;
    [SerializeField] RectTransform _maskedPanel    = null;

    /// <summary>
    /// Filled by ResolveComponent from the serialized panels; PanelsColor writes the same colour to
    /// all five.
    /// </summary>
    Image                       _topPanelImg      = null;
    Image                       _bottomPanelImg   = null;
    Image                       _leftPanelImg     = null;
    Image                       _rightPanelImg    = null;
    Image                       _maskedPanelImg   = null;

    [SerializeField]
    Transform _clickTutoAnchor;
    /// <summary>
    /// Loaded from Resources by ResolveComponent; while it is null, the component also counts as
    /// not yet resolved.
    /// </summary>
    GameObject _clickHandPrefab;
    
    [SerializeField]
    Transform _swipeTutoAnchor;
    /// <summary>
    /// The single swipe instance made by EnableSwipeTuto, kept so the next enable or a disable can
    /// destroy it.
    /// </summary>
    GameObject _swipeTutoGO;

    [SerializeField]
    LocalizedTextField _hintText;
    [SerializeField]
    LocalizedTextField _floatingHintText;

    /// <summary>
    /// Set by ShowTutoMask and cleared by HideMask, so a second HideMask with no show in between
    /// returns at once.
    /// </summary>
    bool                        _maskEnabled      = false;

    /// <summary>
    /// Remembered by ShowTutoMask so that FadeAfterDelay, which may run later from the delayed
    /// call, knows what to add.
    /// </summary>
    bool                        _showClick        = false;
    bool                        _showSwipe        = false;

    public RectTransform MoveInDungeonMaskPanel = null;
    
    public bool MaskEnabled 
    {
        get 
        {
            return _maskEnabled;
        }
    }
    

    /// <summary>
    /// In case we have a canvascaler, we need this bad boyz
    /// </summary>
    Vector2 CanvasSize
    {
        get
        {
            return Vector2.zero;
        }
    }
    #region Click hand tuto
    /// <summary>
    /// Every hand or widget added by AddHand and AddTutoWidget, in order; DeleteAllHands destroys
    /// them and GetClickHand indexes into the list.
    /// </summary>
    List<GameObject> _clickTutoGO = new List<GameObject>();
    /// <summary>
    /// Hand offset stored by ShowTutoMask and used when FadeAfterDelay adds the hand.
    /// </summary>
    Vector2 _clickRelativePos;
    #endregion


    /// <summary>
    /// Hides both hint texts before any show assigns them.
    /// </summary>
    void Start()
    {
        ResolveComponent();
        EnableHintText(false);
    }
    
    #region Click Tutorial

    /// <summary>
    /// Uses the prefab field as the resolved flag: while it is null, the five Image components are
    /// fetched again and the prefab is loaded. If the resource load gives null, this repeats on
    /// every call. It is called at the top of each method that needs the images or the prefab, so
    /// those methods work even before Start.
    /// </summary>
    void ResolveComponent()
    {
        if(_clickHandPrefab == null)
        {
            _maskedPanelImg = _maskedPanel.GetComponent<Image>();
            _bottomPanelImg = _bottomPanel.GetComponent<Image>();
            _rightPanelImg = _rightPanel.GetComponent<Image>();
            _leftPanelImg = _leftPanel.GetComponent<Image>();
            _topPanelImg = _topPanel.GetComponent<Image>();
            _clickHandPrefab = Resources.Load("Tutorial/ClickTuto") as GameObject;
        }
    }
    /// <summary>
    /// Instantiates the hand prefab, parents it to the anchor unless another parent is given, and
    /// records it for DeleteAllHands. A zero scale, which is also the default, becomes one, so a
    /// hand can't be added at zero scale.
    /// </summary>
    public void AddHand(Vector2 position, Vector3 scale = default(Vector3), Transform parent = null)
    {
        ResolveComponent();
        if (scale == default(Vector3))
        {
            scale = Vector3.one;
        }
        _clickTutoAnchor.gameObject.SetActive(true);
        var go = GameObject.Instantiate(_clickHandPrefab);
        _clickTutoGO.Add(go);
        if (parent == null)
        {
            go.transform.SetParent(_clickTutoAnchor);
        }
        else
        {
            go.transform.SetParent(parent);
        }
        // MoveHand resets the local scale to one, so the requested scale has to be applied after
        // it.
        MoveHand(position, go);
        go.transform.localScale = scale;
    }

    /// <summary>
    /// Same steps as AddHand for any prefab path, so the widget is positioned and rotated like a
    /// hand and is destroyed along with the hands.
    /// </summary>
    public void AddTutoWidget(string prefab, Vector2 position, Vector3 scale = default(Vector3), Transform parent = null)
    {
        ResolveComponent();
        if (scale == default(Vector3))
        {
            scale = Vector3.one;
        }
        _clickTutoAnchor.gameObject.SetActive(true);
        var go = HypercubeUtils.InstantiatePrefab(prefab);
        _clickTutoGO.Add(go);
        // MoveHand reads the hand prefab's size, loaded by ResolveComponent above.
        go.transform.SetParent(parent ?? _clickTutoAnchor);
        MoveHand(position, go);
        go.transform.localScale = scale;
    }
    
    /// <summary>
    /// Destroys every tracked object, even those parented outside the anchor, then hides the
    /// anchor; ShowTutoMask and HideMask both call it so no hand outlives its mask.
    /// </summary>
    public void DeleteAllHands()
    {
        if (_clickTutoGO.Count > 0)
        {
            for (int a = 0; a < _clickTutoGO.Count; a++)
            {
                Destroy(_clickTutoGO[a]);
            }
            _clickTutoGO.Clear ();
        }
        _clickTutoAnchor.gameObject.SetActive(false);
    }
    /// <summary>
    /// Change position of the click hand
    /// </summary>
    /// <param name="newPos">New position</param>
    /// <param name="targetHand">Hand to move, the anchor if null</param>
    public void MoveHand(Vector2 newPos, GameObject targetHand = null)
    {
        //Setup anchors at center point
        (_clickTutoAnchor as RectTransform).anchorMin = new Vector2(0.5f, 0.5f);
        (_clickTutoAnchor as RectTransform).anchorMax = new Vector2(0.5f, 0.5f);
        (_clickTutoAnchor as RectTransform).anchoredPosition = Vector2.zero;

        // With no target the anchor itself moves, carrying every hand parented to it; the anchor
        // was just re-centred, so its anchored position starts from the middle.
        if (targetHand == null)
        {
            _clickTutoAnchor.localPosition = newPos;
        }
        else
        {
            targetHand.transform.localPosition = newPos;
            targetHand.transform.localScale = Vector3.one;
            // The hand's height in the anchor's scale decides the rotation: when the masked panel
            // y plus newPos.y minus that height is not above zero, the hand turns 115 degrees.
            // Example: masked panel y 50, newPos.y 20 and a prefab 100 high at anchor scale 1 give
            // 50 + 20 - 100 = -30, so the hand rotates; with newPos.y 60 the result is 10 and it
            // stays at 0.
            float handHeight = (_clickHandPrefab.transform as RectTransform).sizeDelta.y * _clickTutoAnchor.localScale.y;
            targetHand.transform.localEulerAngles = new Vector3(0f, 0f, _maskedPanel.localPosition.y + newPos.y - handHeight > 0 ? 0f : 115f);
        }
    }

    /// <summary>
    /// Shows or hides the swipe anchor; enabling instantiates the swipe prefab at the anchor's
    /// origin, and disabling destroys the instance and clears the field.
    /// </summary>
    public void EnableSwipeTuto(bool state = true, bool directionRight = true)
    {
        _swipeTutoAnchor.gameObject.SetActive(state);
        if (state)
        {
            // Each enable replaces the instance of the one before, which is destroyed.
            if (_swipeTutoGO != null)
            {
                Destroy(_swipeTutoGO);
            }
            _swipeTutoGO = HypercubeUtils.InstantiatePrefab("Tutorial/SwipeTuto", _swipeTutoAnchor, Vector3.zero);
        }
        else if (_swipeTutoGO != null)
        {
            Destroy(_swipeTutoGO);
            _swipeTutoGO = null;
        }
    }

    #endregion

    #region ShowTutoMask
    /// <summary>
    /// Displays the tutorial mask onto a widget with a clicking hand !
    /// </summary>
    public TutorialMask ShowTutoMaskWithClick(RectTransform maskTransform, string hintText = null, Vector2 clickRelPos = default(Vector2), HintTextPosition hintPos = HintTextPosition.Inside, float yHintRelativePos = 0, float delay = 0, float fadeDuration = 0.2f, float fadeAlpha = 0.6f)
    {
        // Returns this so calls can be chained; the three wrappers differ only in the click and
        // swipe flags they pass on.
        ShowTutoMask(maskTransform, true, false, hintText, hintPos, yHintRelativePos, delay, fadeDuration, fadeAlpha, clickRelPos);
        return this;
    }

    public TutorialMask ShowTutoMaskWithSwipe(RectTransform maskTransform, string hintText = null, HintTextPosition hintPos = HintTextPosition.Inside, float yHintRelativePos = 0, float delay = 0, float fadeDuration = 0.2f, float fadeAlpha = 0.6f)
    {
        ShowTutoMask(maskTransform, false, true, hintText, hintPos, yHintRelativePos, delay, fadeDuration, fadeAlpha);
        return this;
    }

    public TutorialMask ShowSimpleTutorialMask(RectTransform maskTransform, string hintText = null, HintTextPosition hintPos = HintTextPosition.Inside, float yHintRelativePos = 0, float delay = 0, float fadeDuration = 0.2f, float fadeAlpha = 0.6f)
    {
        ShowTutoMask(maskTransform, false, false, hintText, hintPos, yHintRelativePos, delay, fadeDuration, fadeAlpha);
        return this;
    }
    /// <summary>
    /// Shows the tuto mask.
    /// </summary>
    /// <param name="maskTransform">A target widget</param>
    /// <param name="hintText">Info that will be displayed below the interactable mask</param>
    /// <param name="delay">Delay before appear</param>
    /// <param name="fadeDuration">Def 0.2s</param>
    /// <param name="fadeAlpha">Use if you need a strong black tutomask. Def is 0.6</param>
    /// <param name="clickRelPos">Position of the clickHand, optional</param>
    public TutorialMask ShowTutoMask(RectTransform maskTransform, bool showClick = false, bool showSwipe = false, string hintText = null, HintTextPosition hintPos = HintTextPosition.Inside, float yHintRelativePos = 0, float delay = 0, float fadeDuration = 0.2f, float fadeAlpha = 0.6f, Vector2 clickRelPos = default(Vector2))
    {
        // A fade-out still running or an earlier delayed show would hide or redo this one.
        DOTween.Kill(this);
        // All five panels stay hidden while they are resized, until FadeFromTo turns them on at
        // the transparent starting colour.
        SetPanelsActive(false);
        gameObject.SetActive(true);

        _showClick = showClick;
        _clickRelativePos = clickRelPos;
        _showSwipe = showSwipe;
        _maskEnabled = true;
        // Removes hands left from an earlier show; the new hand is only added when the fade
        // starts.
        DeleteAllHands();

        //Slave
        Vector2 backupPivot = maskTransform.pivot;
        // With the pivot centred, the masked panel's zero local position lands on the widget's
        // centre; the original pivot is restored once the size is taken.
        maskTransform.pivot = new Vector2(0.5f, 0.5f);

        //Backup current parent and change parent to anchor mask size
        Transform maskParent = _maskedPanel.parent;
        // Parenting without keeping the world position puts the panel in the widget's own space,
        // at its centre.
        _maskedPanel.SetParent(maskTransform, false);
        _maskedPanel.localPosition = Vector3.zero;
        _maskedPanel.localScale = Vector3.one;
        // Only the diagonal of the widget's local-to-world matrix is kept, giving a pure scale
        // with rotation left out, and that scale is combined with the mask parent's world-to-local
        // matrix. Example: a widget 200 wide whose combined x scale is 0.5 gives sizeDelta.x = 10
        // + 200 * 0.5 = 110, which leaves a 5-unit margin on each side.
        Matrix4x4 m = new Matrix4x4();
        m.m00 = maskTransform.localToWorldMatrix.m00;
        m.m11 = maskTransform.localToWorldMatrix.m11;
        m.m22 = maskTransform.localToWorldMatrix.m22;
        m.m33 = maskTransform.localToWorldMatrix.m33;
        m *= maskParent.worldToLocalMatrix;

        _maskedPanel.sizeDelta = new Vector2(10f + maskTransform.rect.width * m.m00, 10f + maskTransform.rect.height * m.m11);


        maskTransform.pivot = backupPivot;
        //Bind tuto mask to widget
        _maskedPanel.SetParent(maskParent, true);
        _maskedPanel.localScale = Vector3.one;

        SetHintText(hintText, hintPos, yHintRelativePos);
        // Moves the floating hint to the end of its sibling order so it renders over the siblings
        // before it.
        _floatingHintText.transform.SetAsLastSibling();
        // Must run after the masked panel has its final size and position, because the side panels
        // are computed from them.
        UpdateSidePanels();

        // An exact zero delay starts the fade at once. Any other delay waits through a delayed
        // call that ignores time scale and is targeted at this component, so HideMask or another
        // show can kill it.
        if(delay == 0)
        {
            FadeAfterDelay(new Color(0f, 0f, 0f, 0f), new Color(0f, 0f, 0f, fadeAlpha), fadeDuration);
        }
        else
        {
            DOVirtual.DelayedCall(delay, () => {
                FadeAfterDelay(new Color(0f, 0f, 0f, 0f), new Color(0f, 0f, 0f, fadeAlpha), fadeDuration);
            }, true).SetTarget(this);
            
        }

        return this;
    }

    /// <summary>
    /// Adds the hand, or the swipe only when no click was requested, shows the hint, then fades
    /// from start to end. Its own delay parameter is not used, and the tween gets zero delay.
    /// </summary>
    private void FadeAfterDelay(Color start, Color end, float fadeDuration, bool fadeOut = false, float delay = 0f)
    {
        if (_showClick)
        {
            AddHand(_clickRelativePos);
        }
        else if(_showSwipe)
        {
            EnableSwipeTuto();
        }

        EnableHintText(true);

        FadeFromTo(start, end, fadeDuration, fadeOut, 0f);
    }

    /// <summary>
    /// At most one hint becomes visible: the inside text wins when it has text, and the floating
    /// one is shown only otherwise. Disabling hides both.
    /// </summary>
    private void EnableHintText(bool enable)
    {
        if (enable)
        {
            if (!string.IsNullOrEmpty(_hintText.text))
            {
                _hintText.gameObject.SetActive(true);
            }
            else if (!string.IsNullOrEmpty(_floatingHintText.text))
            {
                _floatingHintText.gameObject.SetActive(true);
            }
        }
        else
        {
            _floatingHintText.gameObject.SetActive(false);
            _hintText.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Both fields are cleared first, so only the field chosen by position can carry text, and
    /// EnableHintText later picks that one. The floating positions keep x at 480 and set only y,
    /// adding relativePos in every case.
    /// </summary>
    private void SetHintText(string hintText, HintTextPosition position, float relativePos = 0)
    {
        EnableHintText(false);

        _floatingHintText.text = string.Empty;
        _hintText.text = string.Empty;

        switch(position)
        {
            case HintTextPosition.Inside:
                _hintText.LocalizedText = hintText;
                break;
            case HintTextPosition.Top:
                _floatingHintText.LocalizedText = hintText;
                _floatingHintText.GetComponent<RectTransform>().anchoredPosition = new Vector2(480f, CanvasSize.y - _floatingHintText.GetComponent<RectTransform>().rect.height + relativePos);
            break;
            case HintTextPosition.Bottom:
                _floatingHintText.LocalizedText = hintText;
                // Example: a text 60 high with relativePos 10 sits at y = 30 + 10 = 40.
                _floatingHintText.GetComponent<RectTransform>().anchoredPosition = new Vector2(480f, (_floatingHintText.GetComponent<RectTransform>().rect.height / 2) + relativePos);
            break;
            case HintTextPosition.Middle:
                _floatingHintText.LocalizedText = hintText;
                _floatingHintText.GetComponent<RectTransform>().anchoredPosition = new Vector2(480f, (CanvasSize.y / 2) + relativePos);
            break;
            case HintTextPosition.Relative:
                _floatingHintText.LocalizedText = hintText;
                // Follows the masked panel's anchored y, so it must run after the masked panel is
                // placed, as ShowTutoMask does.
                _floatingHintText.GetComponent<RectTransform>().anchoredPosition = new Vector2(480f, _maskedPanel.anchoredPosition.y + relativePos);
            break;
        }
    }

    /// <summary>
    /// Does nothing unless a show is active. Otherwise it removes the hands and the swipe and fades
    /// from the current colour to transparent, after which FadeOutComplete deactivates this object
    /// and the panels.
    /// </summary>
    public void HideMask(float fadeDuration = 0.2f, float delay = 0)
    {
        if(!_maskEnabled)
            return;

        // A show still waiting for its delay, or its fade-in, is cancelled.
        DOTween.Kill(this);
        DeleteAllHands();
        EnableSwipeTuto(false);
        _maskEnabled = false;

       FadeFromTo(PanelsColor, new Color(0f, 0f, 0f, 0f), fadeDuration, true, delay);
    }

    /// <summary>
    /// Fade out Tutorial panel
    /// </summary>
    /// <param name="duration">You know it already</param>
    public void FadeFromTo(Color colorStart, Color colorEnd, float duration, bool fadeOut = false, float delay = 0)
    {
        // The start colour is set before activation, so the panels appear already at that colour.
        // The tween then drives PanelsColor linearly, and its target lets DOTween.Kill(this) stop
        // it.
        PanelsColor = colorStart;
        SetPanelsActive(true);
        Tween fadeTween = DOTween.To(()=> PanelsColor, val => PanelsColor = val, colorEnd, duration).SetEase(Ease.Linear).SetDelay(delay).SetTarget(this);
        // Only a tween with fadeOut set deactivates everything at the end; a fade-in leaves the
        // panels on.
        fadeTween.OnComplete(()=> FadeOutComplete(fadeTween, fadeOut));
    }

    private void FadeOutComplete(Tween animation, bool doFadeOut)
    {
        animation.Complete();
        if(doFadeOut)
        {
            gameObject.SetActive(false);
            SetPanelsActive(false);
        }
    }
    #endregion

    /// <summary>
    /// This is pure absolute abomination... Too lazy to figure out how to compute that by hand, instead I prefer brut-force this part with this gross piece of shit algorythm
    /// Fills the panels around the masked Panel to cover all the screen
    /// </summary>
    public void UpdateSidePanels()
    {
        // Works in the masked panel's parent space, from its local position, rect edges and local
        // scale. Example: a 110-wide centred panel at x 300 with scale 1 has rect.xMin -55, so the
        // left panel is 245 wide. A panel at y 200 with rect.yMin -30 gives a bottom panel 200 -
        // 30 + 2 = 172 high.
        float factorX = _maskedPanel.localScale.x;
        float factorY = _maskedPanel.localScale.y;

        _leftPanel.sizeDelta = new Vector2(_maskedPanel.rect.xMin * factorX + _maskedPanel.localPosition.x, CanvasSize.y + 2);
        _leftPanel.localPosition = new Vector2(0, -2);

        _rightPanel.sizeDelta = new Vector2(CanvasSize.x - (((_maskedPanel.rect.xMax) * factorX + (_maskedPanel.localPosition.x))), CanvasSize.y + 2);
        _rightPanel.localPosition = new Vector2(960f, -2);

        // The top and bottom panels are as wide as the hole and share its x, filling only the
        // strips above and below it, while the left and right panels span the full height.
        _topPanel.sizeDelta = new Vector2(_maskedPanel.sizeDelta.x * factorX, CanvasSize.y - (_maskedPanel.localPosition.y + (_maskedPanel.rect.yMax * factorY)) + 2);
        _topPanel.localPosition = new Vector2(_maskedPanel.localPosition.x, (CanvasSize.y) + 2);

        _bottomPanel.sizeDelta = new Vector2(_maskedPanel.sizeDelta.x * factorX, _maskedPanel.localPosition.y + (_maskedPanel.rect.yMin * factorY) + 2);
        _bottomPanel.localPosition = new Vector2(_maskedPanel.localPosition.x, -2);
    }

    public Color PanelsColor
    {
        get
        {
            // Reads the masked panel's colour as the shared colour, since the setter keeps all
            // five equal.
            ResolveComponent();
            return _maskedPanelImg.color;
        }
        set
        {
            ResolveComponent();
            _maskedPanelImg.color = value;
            _topPanelImg.color = value;
            _leftPanelImg.color = value;
            _rightPanelImg.color = value;
            _bottomPanelImg.color = value;
        }
    }

    public void SetPanelsActive(bool active)
    {
        _maskedPanel.gameObject.SetActive(active);
        _topPanel.gameObject.SetActive(active);
        _bottomPanel.gameObject.SetActive(active);
        _leftPanel.gameObject.SetActive(active);
        _rightPanel.gameObject.SetActive(active);
    }

    /// <summary>
    /// An index past the end is clamped to the last hand; with no hands, it returns null.
    /// </summary>
    public GameObject GetClickHand(int index)
    {
        if (_clickTutoGO.Count > 0)
        {
            return _clickTutoGO[Mathf.Min(_clickTutoGO.Count - 1, index)];
        }
        else
        {
            return null;
        }
    }

    public bool IsActive
    {
        get
        {
            // Follows the masked panel's own active flag, which SetPanelsActive sets together with
            // the other panels.
            return _maskedPanel.gameObject.activeSelf;
        }
    }
}
