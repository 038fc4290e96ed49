/*
 * Declares two client contracts. The first is an ad loader that loads from a request and raises
 * events when loading fails or when a custom native template ad loads. The second is a loaded
 * template ad that exposes its id, its image bytes and text by asset key, and its asset names, and
 * that reports clicks and impressions.
 */
using GoogleMobileAds.Api;

using System;
using System.Collections.Generic;

namespace GoogleMobileAds.Common
{
    using UnityEngine;

    public interface IAdLoaderClient
    {
        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        event EventHandler<CustomNativeEventArgs> OnCustomNativeTemplateAdLoaded;

        void LoadAd(AdRequest request);
    }

    public interface ICustomNativeTemplateClient
    {
        string GetTemplateId();

        byte[] GetImageByteArray(string key);

        List<string> GetAvailableAssetNames();

        string GetText(string key);

        void PerformClick(string assetName);

        void RecordImpression();
    }
}
