/*
 * Lazily created singleton that puts downloaded images into UI Images. load starts a coroutine on
 * the target Image, so the download runs as long as that component does. The coroutine turns the
 * texture into a full-size sprite and swaps it in. It records that sprite per Image, so each later
 * load destroys the previous sprite and its texture.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.IO;

public class ImageLoader
{
    public static ImageLoader mInstance { get; private set; }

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
		// A null or empty url returns at once and leaves the current sprite as it is.
		if (string.IsNullOrEmpty (url)) {
			return;
		}
        obj.StartCoroutine(loadImage(obj, url));
    }

    // The sprite each Image last got from here; it and its texture are destroyed when replaced.
    Dictionary<Image, Sprite> loaded = new Dictionary<Image, Sprite>();

    IEnumerator loadImage(Image obj, string url)
    {
        using (WWW www = new WWW(url))
        {
            yield return www;
            // A failed download leaves the current sprite unchanged.
            if (!string.IsNullOrEmpty(www.error))
            {
                yield break;
            }
            Texture2D texture = www.texture;
            // The pivot Vector2.zero is the bottom-left corner of the whole texture.
            Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
            Sprite old;
            if (loaded.TryGetValue(obj, out old))
            {
                Object.Destroy(old.texture);
                Object.Destroy(old);
            }
            loaded[obj] = sprite;
            obj.sprite = sprite;
        }
    }
}
