/*
 * Returns to the home menu when GoBack is called or Escape is released; _canClose is set on enable
 * and cleared before returning, blocking repeated returns.
 */
using UnityEngine;

public class CreditsScreenScript : MonoBehaviour {

    private bool _canClose;
    void OnEnable()
    {
        _canClose = true;
    }

    void OnDisable()
    {
        _canClose = false;
    }

	public void GoBack()
    {
        _canClose = false;
        GameManager.Instance.ReturnToHomeMenu(true);
    }

    void Update()
    {
        if (_canClose)
        {
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                _canClose = false;
                GoBack();
            }
        }
    }
}
