/*
 * Shows a banner ad as a GUITexture that slides in while the ad is shown and opens the ad's link
 * when clicked or touched. Awake builds three ad-server clients and subscribes to their ready
 * event. Show starts a coroutine that asks the servers in list order for an ad, waits for the
 * first non-empty reply to be turned into a texture and click URL, then repeats after a pause
 * until Hide clears _show. The flags _show, _new and _loadNew are shared by Show, Hide, the ready
 * handler, OnGUI and the request coroutine, and decide when to fetch, animate and draw.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

// ReSharper disable CheckNamespace
// ReSharper disable InconsistentNaming

public class AdsManager : MonoBehaviour
{
    /// <summary>
    /// Screen position the banner slides to; HiddenPosition is where it sits while hidden and where
    /// each slide-in starts.
    /// </summary>
    public Vector3 Position;
    public Vector3 HiddenPosition;

    /// <summary>
    /// Multiplied by the scaled width and height to get the x and y offsets of the pixel inset.
    /// </summary>
    public Vector2 PixelInserMul;

    /// <summary>
    /// Handed to each server; two of them fetch the ad image through this page, passing the image
    /// URL and a hash as query parameters.
    /// </summary>
    public string GifToPngPage;

    public List<AdsServer> AdsServers { get; private set; }

    /// <summary>
    /// Widest banner in pixels; wider textures are scaled down with their aspect ratio kept.
    /// </summary>
    public int MaxWidth = 300;

    private bool _isIOS;
    /// <summary>
    /// Starts with an empty Url, so Url can be read before any ad arrives, and an empty Url means
    /// no ad yet to Show, OnGUI and SendRequests.
    /// </summary>
    private Advertisement _advertisement = new Advertisement();
    private string _lastReturnedUrl;

    /// <summary>
    /// Set by Show and by a newly arrived ad; OnGUI clears it once it has started the slide-in.
    /// </summary>
    private bool _new;
    private string _response;
    /// <summary>
    /// True from Show until Hide; while false OnGUI draws nothing and SendRequests ends at its next
    /// loop check.
    /// </summary>
    private bool _show;
    /// <summary>
    /// While false, SendRequests stops asking further servers in the current round; reset to true
    /// after each round's wait.
    /// </summary>
    private bool _loadNew;

    void Awake()
    {
        transform.position = HiddenPosition;
        _isIOS = Application.platform == RuntimePlatform.IPhonePlayer;

        var innerActive = new InnerActive("YOUR_INNERACTIVE_ANDROID_APP_ID",
                                          "YOUR_INNERACTIVE_IOS_APP_ID",
                                          Screen.width, Screen.height,
                                          GifToPngPage);

        var jumpTap = new JumpTap("YOUR_JUMPTAP_ANDROID_SPOT&site=YOUR_JUMPTAP_ANDROID_SITE",
                                  "YOUR_JUMPTAP_IOS_SPOT&site=YOUR_JUMPTAP_IOS_SITE",
                                  GifToPngPage);

        var myDas = new MyDas("YOUR_MYDAS_ANDROID_APID", "YOUR_MYDAS_IOS_APID", SystemInfo.deviceUniqueIdentifier, GifToPngPage);

        // List order is priority: each round tries the servers in this order.
        AdsServers = new List<AdsServer> { myDas, innerActive, jumpTap };

        foreach (var adsServer in AdsServers)
        {
            adsServer.AdvertisementReady += AdsServerAdvertisementReady;
        }
    }

    /// <summary>
    /// An ad whose URL equals the current one is ignored, so the banner is not reset or animated
    /// again. A new ad is stored, stops the rest of the current round through _loadNew, and sets
    /// _new so OnGUI slides it in.
    /// </summary>
    private void AdsServerAdvertisementReady(Advertisement obj)
    {
        Debug.Log("_advertisement.Url = " + _advertisement.Url);
        Debug.Log("obj.Url = " + obj.Url);

        if (_advertisement.Url == obj.Url) return;

        _new = true;
        _loadNew = false;
        _advertisement = obj;
        // E.g. a 600x100 texture with MaxWidth 300 gives width 300, mul 0.5 and height 50; a
        // 200-wide texture keeps mul 1.
        var width = Math.Min(_advertisement.Texture.width, MaxWidth);
        var mul = (float)width / _advertisement.Texture.width;
        var height = _advertisement.Texture.height * mul;
        guiTexture.pixelInset = new Rect(width * PixelInserMul.x, height * PixelInserMul.y, width, height);
        guiTexture.texture = _advertisement.Texture;
    }

    public void Show()
    {
        _show = true;
        _new = true;
        _loadNew = true;

        // With no ad yet, requests start at once; otherwise they start after a delay, so the
        // current banner stays up first.
        var deferred = string.IsNullOrEmpty(_advertisement.Url)
                ? SendRequests()
                : DeferredStart();
        StartCoroutine(deferred);
    }

    private IEnumerator DeferredStart()
    {
        // The wait is 10 multiplied by Time.timeScale, e.g. 5 at a timeScale of 0.5.
        yield return new WaitForSeconds(10 * Time.timeScale);
        StartCoroutine(SendRequests());
    }

    public void Hide()
    {
        _show = false;
        // Stops any running slide-in so it cannot move the banner back into view after it is
        // hidden.
        iTween.Stop(gameObject);
        transform.position = HiddenPosition;
    }

    void OnGUI()
    {
        if (string.IsNullOrEmpty(_advertisement.Url)) return;

        if (!_show) return;

        // Each slide-in restarts from HiddenPosition and runs for 2 seconds, ignoring timeScale so
        // it still plays while the game is paused.
        if (_new)
        {
            _new = false;
            gameObject.transform.position = HiddenPosition;
            iTween.MoveTo(gameObject, iTween.Hash(
                "position", Position,
                "time", 2f,
                "easetype", iTween.EaseType.easeInOutElastic,
                "ignoretimescale", true
            ));
        }

        var inputIsActive = false;
        var inputPosition = new Vector3();

        // A touch counts on any frame a finger is down and takes priority; the mouse counts only
        // on the release of Fire1.
        if (Input.touches.Length > 0)
        {
            inputIsActive = true;
            inputPosition = Input.GetTouch(0).position;
        }
        else if (Input.GetButtonUp("Fire1"))
        {
            inputIsActive = true;
            inputPosition = Input.mousePosition;
        }

        // The main camera is looked up by tag on every GUI event that has input.
        if (inputIsActive && guiTexture.HitTest(inputPosition, GameObject.FindGameObjectWithTag(Constants.Tags.MainCamera).camera))
        {
            Application.OpenURL(_advertisement.Url);
        }
    }

    /// <summary>
    /// Each round asks the servers in order and stops at the first one whose reply is not empty,
    /// after its GetTexture has finished and a further 2-second pause. It then waits 2 (no ad yet)
    /// or 30 (ad shown) multiplied by timeScale and starts another round while _show is true.
    /// </summary>
    IEnumerator SendRequests()
    {
        Debug.Log("Started SendRequests");

        while (_show)
        {
            Debug.Log("Before loop");
            Debug.Log(AdsServers.Count);

            foreach (var adsServer in AdsServers)
            {
                Debug.Log("in the loop");
                // Ends the round early once an ad has arrived and cleared _loadNew.
                if (!_loadNew) break;
                string url = adsServer.GetUrl(_isIOS);
                Debug.Log(url);
                var www = new WWW(url);
                yield return www;
                // An empty reply means this server gave no ad, so the next server is tried.
                if (www.text.Length > 0)
                {
                    Debug.Log(www.text);

                    // Waiting on the nested coroutine means the ready handler has already run if
                    // an ad was produced.
                    yield return StartCoroutine(adsServer.GetTexture(www));

                    yield return new WaitForSeconds(2 * Time.timeScale);

                    break;
                }
            }

            Debug.Log("Waiting");

            yield return new WaitForSeconds(
                string.IsNullOrEmpty(_advertisement.Url)
                        ? 2 * Time.timeScale
                        : 30 * Time.timeScale);

            _loadNew = true;
        }

    }

}

/// <summary>
/// Base for the ad clients: each subclass builds its request URL in GetUrl and turns the reply into
/// an Advertisement in GetTexture, reporting it through OnAdvertisementReady.
/// </summary>
public abstract class AdsServer
{
    /// <summary>
    /// Placed before the image URL when the hash for the image page is built.
    /// </summary>
    protected const string Key = "YOUR_HASH_KEY";

    /// <summary>
    /// Format string that each subclass fills with its own arguments in GetUrl.
    /// </summary>
    public string BaseUrlFormat { get; private set; }
    public string AndroidId { get; private set; }
    public string IOSId { get; private set; }
    public string GifToPngPage { get; private set; }

    public event Action<Advertisement> AdvertisementReady;

    protected AdsServer(string baseUrlFormat, string androidId, string iOSId, string gifToPngPage)
    {
        BaseUrlFormat = baseUrlFormat;
        AndroidId = androidId;
        IOSId = iOSId;
        GifToPngPage = gifToPngPage;
    }

    public string GetId(bool forIOS)
    {
        return forIOS ? IOSId : AndroidId;
    }

    /// <summary>
    /// Spaces are already written as %20, so the result can go into a query string as it is.
    /// </summary>
    public string GetUserAgent(bool forIOS)
    {
        return forIOS
                       ? "Mozilla/5.0%20(iPhone;%20U;%20CPU%20like%20Mac%20OS%20X;%20en)%20AppleWebKit/420+%20(KHTML,%20like%20Gecko)%20Version/3.0%20Mobile/1A543a%20Safari/419.3"
                       : "Mozilla/5.0%20(Linux;%20U;%20Android%202.3.4;%20en-gb;%20GT-I9000%20Build/GINGERBREAD)%20AppleWebKit/533.1%20(KHTML,%20like%20Gecko)%20Version/4.0%20Mobile%20Safari/533.1";
    }

    public abstract string GetUrl(bool isIOs);

    public abstract IEnumerator GetTexture(WWW www);

    public void OnAdvertisementReady(Advertisement advertisement)
    {
        // With no subscribers nothing happens.
        if (AdvertisementReady != null) AdvertisementReady(advertisement);
    }

    /// <summary>
    /// Returns 32 lowercase hex characters, two per byte of the 16-byte MD5 digest.
    /// </summary>
    protected string GetMd5Hash(MD5 md5Hash, string input)
    {
        // Convert the input string to a byte array and compute the hash.
        byte[] data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));

        // Create a new Stringbuilder to collect the bytes
        // and create a string.
        var sBuilder = new StringBuilder();

        // Loop through each byte of the hashed data 
        // and format each one as a hexadecimal string.
        for (int i = 0; i < data.Length; i++)
        {
            // "x2" pads to two digits, e.g. byte 10 becomes "0a".
            sBuilder.Append(data[i].ToString("x2"));
        }

        // Return the hexadecimal string.
        return sBuilder.ToString();
    }
}

/// <summary>
/// Pairs an ad texture with its click URL; both are set only through the constructors.
/// </summary>
public class Advertisement
{
    public Advertisement()
    {
        Texture = null;
        Url = string.Empty;
    }

    public Advertisement(Texture2D texture, string url)
    {
        Texture = texture;
        Url = url;
    }

    public Texture2D Texture { get; private set; }
    public string Url { get; private set; }
}

/// <summary>
/// Sends the screen size with the request; the reply carries the image and click URLs in tns:Image
/// and tns:URL elements.
/// </summary>
public class InnerActive : AdsServer
{
    public InnerActive(string androidId, string iOSId, int width, int height, string gifToPngPage)
            : base("http://m2m1.inner-active.com/simpleM2M/clientRequestAd?aid={0}&w={1}&h={2}&v=Sm2m-1.5.1", androidId, iOSId, gifToPngPage)
    {
        Width = width;
        Height = height;
    }

    public int Width { get; set; }
    public int Height { get; set; }

    public override string GetUrl(bool isIOs)
    {
        return string.Format(BaseUrlFormat, GetId(isIOs), Width, Height);
    }

    /// <summary>
    /// The image is downloaded straight from the reply's URL, not through the image page; removing
    /// "amp;" turns each "&amp;amp;" in the click URL into "&amp;".
    /// </summary>
    public override IEnumerator GetTexture(WWW www)
    {
        Regex regex = new Regex(@"(?<=\<tns:Image\>).*(?=\<\/tns:Image\>)");
        Match match = regex.Match(www.text);

        var newRequest = new WWW(match.Value);
        yield return newRequest;

        regex = new Regex(@"(?<=\<tns:URL\>).*(?=\<\/tns:URL\>)");
        match = regex.Match(www.text);

        OnAdvertisementReady(new Advertisement(newRequest.texture, match.Value.Replace("amp;", string.Empty)));
    }
}

public class JumpTap : AdsServer
{
    public JumpTap(string androidId, string iOSId, string gifToPngPage)
            : base("http://a.jumptap.com/a/ads?gateway-ip=10.21.4.34&pub=YOUR_JUMPTAP_PUBLISHER_ID&a=notallowed&spot={0}&ua={1}", androidId, iOSId, gifToPngPage)
    {
    }

    public override string GetUrl(bool isIOs)
    {
        return string.Format(BaseUrlFormat, GetId(isIOs), GetUserAgent(isIOs));
    }

    /// <summary>
    /// Takes the first img src from the HTML reply, matching lazily up to the next quote, fetches
    /// that image through the image page with an MD5 of Key plus the URL, then uses the first a
    /// href as the click URL.
    /// </summary>
    public override IEnumerator GetTexture(WWW www)
    {
        Regex regex = new Regex(@"(?<=<img src=\"").*?(?=\"")");
        Match match = regex.Match(www.text);

        var url = match.Value.Replace("amp;", string.Empty);
        Debug.Log(url);

        string hash;
        using (var md5 = MD5.Create())
        {
            hash = GetMd5Hash(md5, string.Format("{0}{1}", Key, url));
        }

        var service = string.Format("{0}?url={1}&hash={2}", GifToPngPage, url.Replace("&", "%26"), hash);
        Debug.Log(service);
        var newRequest = new WWW(service);
        yield return newRequest;

        regex = new Regex(@"(?<=<a href=\"").*?(?=\"")");
        match = regex.Match(www.text);

        url = match.Value.Replace("amp;", string.Empty);
        Debug.Log(url);
        OnAdvertisementReady(new Advertisement(newRequest.texture, url));
    }
}

/// <summary>
/// Sends the device's unique identifier and a user agent with the request.
/// </summary>
public class MyDas : AdsServer
{
    public string DeviceId { get; private set; }

    public MyDas(string androidId, string iOSId, string deviceId, string gifToPngPage)
            : base("http://ads.mp.mydas.mobi/getAd.php5?apid={0}&auid={1}&ua={2}", androidId, iOSId, gifToPngPage)
    {
        DeviceId = deviceId;
    }

    public override string GetUrl(bool isIOs)
    {
        return string.Format(BaseUrlFormat, GetId(isIOs), DeviceId, GetUserAgent(isIOs));
    }

    /// <summary>
    /// Parses the HTML reply and fetches the image through the image page in the same way as the
    /// other HTML server.
    /// </summary>
    public override IEnumerator GetTexture(WWW www)
    {
        Regex regex = new Regex(@"(?<=<img src=\"").*?(?=\"")");
        Match match = regex.Match(www.text);

        var url = match.Value.Replace("amp;", string.Empty);
        Debug.Log(url);

        string hash;
        using (var md5 = MD5.Create())
        {
            hash = GetMd5Hash(md5, string.Format("{0}{1}", Key, url));
        }

        var service = string.Format("{0}?url={1}&hash={2}", GifToPngPage, url.Replace("&", "%26"), hash);
        Debug.Log(service);
        var newRequest = new WWW(service);
        yield return newRequest;

        regex = new Regex(@"(?<=<a href=\"").*?(?=\"")");
        match = regex.Match(www.text);

        url = match.Value.Replace("amp;", string.Empty);
        Debug.Log(url);
        OnAdvertisementReady(new Advertisement(newRequest.texture, url));
    }
}
