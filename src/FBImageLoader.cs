/*
 * Fetches profile pictures by id through a singleton component that is created on first use, and
 * caches them by id. RequestProfileImage answers at once from the cache, or starts a coroutine
 * that waits for the WWW request. On success the coroutine stores a texture under the id and calls
 * back. On error it only logs, and that callback never runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fetches Facebook profile pictures over WWW, once per id, and calls back with the picture.
/// </summary>
public class FBImageLoader : MonoBehaviour
{
    public delegate void OnImageReady(string id, int width, int height, Texture2D image);

    private const string PictureURL = "http://graph.facebook.com/{0}/picture?width={1}&height={2}";

    /// <summary>
    /// Keyed by id alone, so a later request for another size gets the texture cached first.
    /// </summary>
    private Dictionary<string, Texture2D> images = new Dictionary<string, Texture2D>();

    private static FBImageLoader instance;
    public static FBImageLoader Get
    {
        get
        {
            if (instance == null)
            {
                GameObject go = new GameObject("FBImageLoader");
                instance = go.AddComponent<FBImageLoader>();
            }
            return instance;
        }
    }

    public void RequestProfileImage(string fbid, int width, int height, OnImageReady onImageReady)
    {
        // A cached id calls back synchronously, before RequestProfileImage returns.
        if (images.ContainsKey(fbid))
            onImageReady(fbid, width, height, images[fbid]);
        else
            StartCoroutine(loadImage(fbid, width, height, onImageReady));
    }

    private IEnumerator loadImage(string fbid, int width, int height, OnImageReady onImageReady)
    {
        WWW www = new WWW(string.Format(PictureURL, fbid, width, height));
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            // Two requests for one id can both be in flight; this keeps the first stored texture,
            // so both callbacks get the same one.
            if (!images.ContainsKey(fbid))
            {
                Texture2D image = new Texture2D();
                image.name = fbid;
                images.Add(fbid, image);
            }
            onImageReady(fbid, width, height, images[fbid]);
        }
        else
        {
            Debug.Log("[FBImageLoader] " + www.error);
        }
        www.Dispose();
    }
}
