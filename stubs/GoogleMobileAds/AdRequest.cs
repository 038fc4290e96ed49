// Stands in for the Google Mobile Ads SDK's AdRequest and its Builder: the extras an ad request
// carries (the game adds npa=1 when the player refuses interest-based ads).
using System.Collections.Generic;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public Dictionary<string, string> Extras { get; private set; }

        public class Builder
        {
            readonly Dictionary<string, string> extras = new Dictionary<string, string>();

            public Builder AddExtra(string key, string value)
            {
                extras[key] = value;
                return this;
            }

            public AdRequest Build()
            {
                return new AdRequest { Extras = new Dictionary<string, string>(extras) };
            }
        }
    }
}
