/*
 * Holds one promoted game's link and image URL and downloads the image in a coroutine. image stays
 * null until a download succeeds, and each Load call starts a fresh download.
 */
using UnityEngine;
using System.Collections;

public class AdUnit : MonoBehaviour 
{
	public string url;
	public string imageUrl;
	
	public Texture2D image;
	
	public string urlScheme;
	public string packageName;
	
	public void Init (string url, string imageUrl)
	{
		this.url = url;
		this.imageUrl = imageUrl;
	}
	
	public void Load ()
	{
		StartCoroutine(LoadImage(new WWW(imageUrl)));
	}
	
	private IEnumerator LoadImage (WWW www) 
	{		
		yield return www;
		
        if (www != null && www.error == null)
        {
			image = www.texture;
        }
	}
}
