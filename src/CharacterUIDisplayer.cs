/*
 * Shows one character prefab, loaded from Resources by name, under CharacterRoot for UI display.
 * Init removes any previous instance, spawns the new one on the "Canvas Camera" layer, plays its
 * standing animation at half speed and sets its Boost to 1. CleanDisplayer destroys the instance
 * and hides the root.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharacterUIDisplayer : MonoBehaviour
{
	public GameObject CharacterRoot;

	private GameObject _character;
	private Animator _characterAnimator;

	public void Init(string characterName){
		// The root stays hidden until setup finishes, and it stays hidden if the name does not
		// load.
		CharacterRoot.SetActive(false);
		_characterAnimator = null;
		if (_character != null) {
			Destroy( _character );
			_character = null;
		}

		GameObject prefabCharacter = Resources.Load<GameObject> (characterName);

		// An unknown name leaves the displayer empty and hidden.
		if (prefabCharacter == null)
			return;

		_character = Instantiate (prefabCharacter, Vector3.zero, Quaternion.identity, CharacterRoot.transform);
		HypercubeUtils.SetLayerOfGo ("Canvas Camera", _character.transform, true);
		_characterAnimator = _character.GetComponent<Animator> ();
        _characterAnimator.Play("Indy_Stand", 0);
		_characterAnimator.speed = 0.5f;
		_character.transform.localPosition = Vector2.zero;
		_character.transform.localRotation = Quaternion.identity;

		var script = _character.GetComponent<CharacterScript>();
		script.Boost = 1.0f;

		CharacterRoot.SetActive(true);
	}

	/// <summary>
	/// Can be called repeatedly; it tolerates a missing character and a missing root.
	/// </summary>
	public void CleanDisplayer(){
		_characterAnimator = null;

		if (_character) {
			Destroy( _character );
			_character = null;
		}

		if (CharacterRoot != null) {
			CharacterRoot.SetActive(false);
		}
	}

}
