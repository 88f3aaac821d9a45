using System;
using System.Web;
using System.Windows.Navigation;

namespace DP
{
    public class AssociationUriMapper : UriMapperBase
    {
        public  override Uri MapUri(Uri uri)
        {
            // URI looks like this:
            // /geo:47.640937829903;-122.1264004999939;XYZ


            // Get the file or URI name as a string.
            string incomingURI = HttpUtility.UrlDecode(uri.ToString());

            // Any URI that contains "geo:" anywhere goes to the map page; all other URIs pass
            // through unchanged.
            if (incomingURI.Contains("geo:"))
            {
                {
                    // Get the surface URI from the main URI.
                    int index = incomingURI.IndexOf("geo:") + 4;
                    // Everything after the first "geo:" is passed on escaped, so the map gets it as it
                    // is; for example "/geo:47.6;-122.1;XYZ" gives the map "47.6;-122.1;XYZ".
                    String geoSource = incomingURI.Substring(index);

                    // Build the rest of the redirection.
                    return new Uri("/Map.xaml?geo=" + Uri.EscapeDataString(geoSource), UriKind.Relative);

                }
            }
            else
            {
                return uri;
            }

        }
    }
}
