using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.IO;

public class ImageLoader
{
    public static ImageLoader mInstance { get; private set; }

    /// <summary>
    /// Created lazily on the first call.
    /// </summary>
    public static ImageLoader getInstance()
    {
        if (mInstance == null)
        {
            mInstance = new ImageLoader();
        }
        return mInstance;
    }

    public void load(Image obj, string url)
    {
		Debug.Log ("Imageloader obj: " + obj + " url: "+ url);
		// A null or empty url leaves the current sprite unchanged.
		if (string.IsNullOrEmpty (url)) {
			return;
		}
        // The coroutine runs on the Image's own MonoBehaviour, so it stops if that object is
        // destroyed or deactivated.
        obj.StartCoroutine(loadImage(obj, url));
    }

    IEnumerator loadImage(Image obj, string url)
    {
        WWW www = new WWW(url);
        yield return www;
        Texture2D texture = www.texture;
        // The full texture is used, with its pivot at the bottom-left corner.
        Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
        obj.sprite = sprite;
    }
}
