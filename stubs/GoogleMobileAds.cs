// Stand-in for the Google Mobile Ads plug-in (GoogleMobileAds.Api). There is no ad network here:
// an ad loads at once, a banner prints "banner shown" / "banner hidden", an interstitial prints
// "interstitial <unit id> shown".
using System;

namespace GoogleMobileAds.Api
{
	public static class MobileAds
	{
		public static void Initialize(string appId)
		{
		}
	}

	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build()
			{
				return new AdRequest();
			}
		}
	}

	public class AdSize
	{
		public static readonly AdSize Banner = new AdSize();
	}

	public enum AdPosition
	{
		Top,
	}

	public class AdFailedToLoadEventArgs : EventArgs
	{
		public string Message { get; set; }
	}

	/// <summary>The events that both kinds of ad raise. With no ad network, only OnAdLoaded is ever raised.</summary>
#pragma warning disable CS0067
	public abstract class Ad
	{
		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdOpening;
		public event EventHandler<EventArgs> OnAdClosed;
		public event EventHandler<EventArgs> OnAdLeavingApplication;
#pragma warning restore CS0067

		protected bool loaded;

		public void LoadAd(AdRequest request)
		{
			loaded = true;
			OnAdLoaded?.Invoke(this, EventArgs.Empty);
		}

		public void Destroy()
		{
			loaded = false;
		}
	}

	public class BannerView : Ad
	{
		public BannerView(string adUnitId, AdSize adSize, AdPosition position)
		{
		}

		public BannerView(string adUnitId, AdSize adSize, int x, int y)
		{
		}

		public void Show()
		{
			Console.WriteLine("banner shown");
		}

		public void Hide()
		{
			Console.WriteLine("banner hidden");
		}
	}

	public class InterstitialAd : Ad
	{
		private readonly string adUnitId;

		public InterstitialAd(string adUnitId)
		{
			this.adUnitId = adUnitId;
		}

		public bool IsLoaded()
		{
			return loaded;
		}

		public void Show()
		{
			Console.WriteLine("interstitial " + adUnitId + " shown");
		}
	}
}
