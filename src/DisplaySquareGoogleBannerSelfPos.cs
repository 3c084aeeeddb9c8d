using UnityEngine;

/// <summary>
/// Has no behaviour; both methods are empty.
/// </summary>
public class DisplaySquareGoogleBannerSelfPos : MonoBehaviour {

    void Start(){
    }
   

    void Update() {

    }
}
