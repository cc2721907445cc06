/*
 * Downloads a banner list from a server, picks one entry at random, shows its image on the parent
 * canvas and keeps its link for BtnBanner to open. Start runs the ShowBanner coroutine only when
 * showOnStart is set, and bannerAppURL stays empty until that coroutine finishes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using System.Linq;

public class gBanner : MonoBehaviour {

	public bool showOnStart;
	public float delay;

	protected Canvas CanvasBanner { get { return this.GetComponentInParent<Canvas>(); } }
	public Image uiBannerImg;

	public string bannerServerURL = "http://203.0.113.10/banners/";
	protected string bannerAppURL = string.Empty;

	void Start () {
		if(this.showOnStart) {
			this.Show();
		} else {
			// A negative delay makes a later ShowBanner wait the 0.15 second default.
			this.delay = -1f;
		}
	}

	private void Show()
	{
		this.StartCoroutine("ShowBanner");
	}

	IEnumerator ShowBanner()
	{
		string platformName = "Default";

		platformName = "android";

		yield return new WaitForSeconds(this.delay > 0 ? this.delay : 0.15f);

		WWW overrideBanners = new WWW(this.bannerServerURL + "override_"+ platformName +".txt");
		yield return overrideBanners;

		List<string> overrideList = overrideBanners.text.Split('\n', ';', ',', ' ').ToList<string>();
		int overrideIndex = overrideList.IndexOf(Application.bundleIdentifier);

		// The token after this app's bundle identifier becomes the list prefix, so "id,shop" gives
		// "shop"; with no match or no following token, the lower-cased company name is used.
		string bannerPrefix = overrideIndex == -1 ? string.Empty : overrideIndex < overrideList.Count-1 ? overrideList[overrideIndex + 1] : string.Empty;

		WWW bannersCSV = new WWW(this.bannerServerURL + (bannerPrefix == string.Empty ? Application.companyName.ToLower() : bannerPrefix.ToLower()) + "_" +  platformName + ".txt");
		yield return bannersCSV;

		// Text starting with '<' is skipped as markup rather than a banner list.
		if(!string.IsNullOrEmpty(bannersCSV.text) && bannersCSV.text[0] != '<')
		{
			Debug.LogError(bannersCSV.text);

			List<string> bannerImages = new List<string>();
			List<string> bannerApps = new List<string>();
			int bannerCount = 0;

			using (StringReader reader = new StringReader(bannersCSV.text))
			{
			     string line;
			     while ((line = reader.ReadLine()) != null)
			     {
			     	string[] linePart = line.Split(';',',');
			     	// Each kept line pairs an image URL with the link opened on click.
			     	if (linePart.Length < 2) continue;
			     	bannerImages.Add(linePart[0]);
			     	bannerApps.Add(linePart[1]);
			     	bannerCount++;
			     }
			}

			// Integer Range excludes its upper bound, so three entries give index 0, 1 or 2.
			int bannerIndex = UnityEngine.Random.Range(0, bannerCount);

			WWW currentBanner = new WWW(bannerImages[bannerIndex]);
			yield return currentBanner;

			uiBannerImg.sprite = Sprite.Create(currentBanner.texture,
				new Rect(0, 0, currentBanner.texture.width, currentBanner.texture.height),
				new Vector2(0.5f, 0.5f));
			this.CanvasBanner.enabled = true;
			this.bannerAppURL = bannerApps[bannerIndex];

			Debug.LogError("END BANNER");
		}		
	}

	public void BtnBanner()
	{
		Debug.Log("OPEN");
		Application.OpenURL(this.bannerAppURL);
		this.CanvasBanner.enabled = false;
	}
}
