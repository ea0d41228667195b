/*
 * Turns a chosen reaction kind and a boolean flag into a change on this GameObject: setting it
 * active or inactive, toggling a Button's interactable state, showing it relative to the
 * tutorial's current step, or destroying it. Subclasses decide when DoReact runs and which flag it
 * gets.
 */
using UnityEngine;
using UnityEngine.UI;

public enum ReactWhileInTutorialTypes { 
  DEACTIVATE,
  ACTIVATE,
  LOCK_INTERACTIVE,  
  ACTIVATE_AFTER_STEP,
  ACTIVATE_ON_STEP,
  DESTROY
}

public abstract class ReactAbstractController : MonoBehaviour
{  
  public ReactWhileInTutorialTypes reactionType;
  public bool destroyComponentIfTutorialDone = true;

  public void DoReact(ReactWhileInTutorialTypes _reactionType, bool flag, int step = -1)
  {    
    switch(_reactionType){
      case ReactWhileInTutorialTypes.DEACTIVATE:
        // DEACTIVATE passes the flag as is and ACTIVATE passes its inverse, so flag true shows the
        // object here and hides it below.
        gameObject.SetActive(flag);
        break;
      case ReactWhileInTutorialTypes.ACTIVATE:
        gameObject.SetActive(!flag);
        break;       
      case ReactWhileInTutorialTypes.LOCK_INTERACTIVE:        
        Button b = GetComponent<Button>();
        if (b == null) {
          b = GetComponentInChildren<Button>();
        }
        if (b != null) {
          b.interactable = flag;
        }
        break;
      case ReactWhileInTutorialTypes.ACTIVATE_AFTER_STEP:
        // With step 3, a current step of 3 or more shows the object; ACTIVATE_ON_STEP below shows
        // it only at exactly 3.
        if (TutorialManager.Instance.GetCurrentStep() >= step) {
          gameObject.SetActive(true);
        } else { 
          gameObject.SetActive(false);
        }
        break;
      case ReactWhileInTutorialTypes.ACTIVATE_ON_STEP:
        if (TutorialManager.Instance.GetCurrentStep() == step) {
          gameObject.SetActive(true);
        } else {
          gameObject.SetActive(false);
        }
        break;
      case ReactWhileInTutorialTypes.DESTROY:
        Destroy(gameObject);
        break;
  	}
  }
}
