/*
 * UseLink escapes the configured url and opens it with the platform's default handler.
 */
using UnityEngine;

public class SiteLink : MonoBehaviour {

  public string url="https://retailer.example/promo/#?promoCodePopup";
	
	void Start () {
		
	}
	
	void Update () {
		
	}

	 public void UseLink(){
       Application.OpenURL( System.Uri.EscapeUriString(url));
   }

}
