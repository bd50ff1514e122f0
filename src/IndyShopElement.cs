/*
 * Shows one character model in a shop slot and keeps its look in step with its lock and selection
 * state. Init loads the prefab by id from Resources and replaces the previous model. Locked and
 * Selected both feed UpdateAnim, which drives the Animator's Stand flag. SwapCat slides
 * CharacterRoot away, swaps the model, then slides it back.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class IndyShopElement : MonoBehaviour
{
    public Transform CharacterRoot;
    public GameObject Lock;
    private GameObject _character;
    /// <summary>
    /// When set, OnEnable reloads the model only if the saved selected character differs from the
    /// one shown.
    /// </summary>
    public bool UpdateOnActivate = false;
    private bool _selected;
    public GameObject CatGameObject => _character;
    private CharacterScript _characterScript;
    private string _selectedCharacter;
    private Sequence _swapSequence;

    public CharacterScript CharacterScript
    {
        get { return _characterScript; }
    }

    public void OnEnable()
    {
        if (UpdateOnActivate)
        {
            var save = HyperCubeSaveManager.Instance.GameSaveContainer;
            var game = save.GameSave;
            if (_selectedCharacter != game.SelectedCharacter)
            {
                Init(game.SelectedCharacter);
            }
        }
    }

    private void Start()
    {
    }
    
    
    public bool Init(string charID, bool locked = false)
    {
        // The id is stored before the prefab lookup, so a repeat call with the same id returns
        // true without loading again; Clear resets it.
        if (_selectedCharacter != charID)
        {
            _selectedCharacter = charID;
            if (_character != null)
            {
                Destroy(_character);
            }

            var characterPrefab = Resources.Load<GameObject>(charID);
            if (characterPrefab==null)
            {
                return false;
            }
        
            _character = Instantiate(characterPrefab, Vector3.zero, Quaternion.identity,CharacterRoot);
            _character.GetComponent<Animator>().Play("Indy_Stand",0);
            _character.transform.localPosition = Vector2.zero;
            _character.transform.localRotation=Quaternion.identity;
            _characterScript = _character.GetComponent<CharacterScript>();

            // This runs after _characterScript and _character are set because the Locked setter
            // tints through CharacterScript and UpdateAnim reads the Animator.
            Locked = locked;
            
            var images = new System.Collections.Generic.List<Image>();
            // Passing true includes inactive children, so every Image under this slot stops taking
            // pointer hits.
            transform.GetComponentsInChildren(true,images);
            foreach (var image in images)
            {
                image.raycastTarget = false;
            }

            _characterScript.Boost = 1;

        }

        return true;
    }

    public bool Locked
    {
        get { return Lock != null && Lock.activeSelf; }
        set
        {
            // Without a Lock object the setter does nothing, not even the tint; locked models turn
            // dark grey.
            if (Lock == null)
            {
                return;
            }

            CharacterScript.Color = value ? new Color(0.2f, 0.2f, 0.2f, 1) : Color.white;

            Lock.SetActive(value);
            UpdateAnim();
        }
    }

    public void UpdateAnim()
    {
        // Stand is cleared only when the slot is both selected and unlocked; for example, selected
        // but locked keeps Stand true.
        var newState = !Locked && _selected;
        var anim = _character.GetComponent<Animator>();
        anim.SetBool("Stand",!newState);
    }

    public bool Selected
    {
        get { return _selected; }
        set
        {
            if (_selected == value)
            {
                return;
            }

            _selected = value;
            UpdateAnim();
        }
    }

    internal void Clear()
    {
        _selectedCharacter = null;
        if (_character != null)
        {
            Destroy(_character);
        }

        _character = null;        
    }

    public void SwapCat()
    {
        // With no model shown there is nothing to slide away, so the saved character loads at
        // once.
        if (_selectedCharacter == null)
        {
            Init(HyperCubeSaveManager.Instance.GameSaveContainer.GameSave.SelectedCharacter);
        }
        else
        {
            SwapCat(HyperCubeSaveManager.Instance.GameSaveContainer.GameSave.SelectedCharacter);
        }
    }

    public void SwapCat(string newId)
    {
        if (_selectedCharacter == newId)
        {
            return;
        }
        
        if (_swapSequence != null)
        {
            // Killing the previous sequence stops two swaps moving CharacterRoot at once.
            _swapSequence.Kill();
        }
        
        _swapSequence=DOTween.Sequence();
        // Init runs when the slide-out ends, so the model changes while 600 units left; the second
        // tween, starting at 0.3 s, returns it to 0.
        _swapSequence.Insert(0,
            CharacterRoot.DOLocalMoveX(-600, 0.3f).SetEase(Ease.OutQuad)
                .OnComplete(() => { Init(newId); }));
        _swapSequence.Insert(0.3f, CharacterRoot.DOLocalMoveX(0,0.3f).SetEase(Ease.OutQuad));
    }
}
