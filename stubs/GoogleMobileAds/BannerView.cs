// Stand-in for Google Mobile Ads (GoogleMobileAds.Api, AdMob plugin before v6, outside code): a banner loads on the
// next frame, shows and hides, one line each, written from the game's callers.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public enum AdPosition
    {
        Bottom
    }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize("smart banner");

        private readonly string _name;

        private AdSize(string name)
        {
            _name = name;
        }

        public override string ToString() { return _name; }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
    }

    public class AdRequest
    {
        private readonly List<string> _testDevices;

        private AdRequest(List<string> testDevices)
        {
            _testDevices = testDevices;
        }

        internal bool IsTest { get { return _testDevices.Count > 0; } }

        public class Builder
        {
            private readonly List<string> _testDevices = new List<string>();

            public Builder AddTestDevice(string deviceId)
            {
                _testDevices.Add(deviceId);
                return this;
            }

            public AdRequest Build()
            {
                return new AdRequest(new List<string>(_testDevices));
            }
        }
    }

    public class BannerView
    {
        private readonly string _adUnitId;
        private readonly AdSize _size;
        private readonly AdPosition _position;
        private bool _loaded;
        private bool _shown;
        private bool _destroyed;

        public event EventHandler<EventArgs> OnAdLoaded;
        /// <summary>
        /// This event and the three below it are never raised here, because every load succeeds and
        /// no ad is ever tapped. The plugin raises them when a request fails or when the player
        /// opens an ad or leaves the app through it.
        /// </summary>
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            _adUnitId = adUnitId;
            _size = adSize;
            _position = position;
        }

        // The ad arrives on the next frame; a banner destroyed before then never reports.
        public void LoadAd(AdRequest request)
        {
            Host.OnFrame += Loaded;
            void Loaded()
            {
                Host.OnFrame -= Loaded;
                if (_destroyed)
                {
                    return;
                }
                _loaded = true;
                Host.Notice("AdMob: banner loaded (" + _adUnitId + ", " + _size + (request.IsTest ? ", test" : "") + ")");
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            }
        }

        public void Show()
        {
            if (_loaded && !_shown && !_destroyed)
            {
                _shown = true;
                Host.Notice("AdMob: banner shown at " + _position);
            }
        }

        public void Hide()
        {
            if (_shown)
            {
                _shown = false;
                Host.Notice("AdMob: banner hidden");
            }
        }

        public void Destroy()
        {
            _shown = false;
            _destroyed = true;
        }
    }
}
