using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using System.IO;
using System.Xml.Linq;
using System.Linq;
using System.IO.IsolatedStorage;
using System.Globalization;
using System.Device.Location;
using Microsoft.Phone.Globalization;

namespace DP
{
    /// <summary>
    /// Udává typ gpx
    /// </summary>
    public class Gpx : List<ARItemDesc>
    {
        private const String Hlavni = "hlavni.gpx";
        private const String Vedlejsi = "vedlejsi.gpx";
        private const String Technicke = "technicke.gpx";
        /// <summary>
        /// Key holds the group display name, such as a first letter, for the grouped list.
        /// </summary>
        private string _Key;
        //pro rozdělení do skupin
        public string Key
        {
            get { return _Key; }
            private set { _Key = value; }
        }
        public Gpx(string key)
        {
            Key = key;
        }
        public delegate string GetKeyDelegate(ARItemDesc item);
        /// <summary>
        /// Metoda která načte data z námi požadovaného .gpx
        /// </summary>
        /// <param name="GpxID">typ .gpx</param>
        /// <returns></returns>
        public static List<ARItemDesc> LoadGpx(int GpxID)
        {

            string gpx;
            // Ids 1, 2 and 3 pick the main, side and service file; any other id falls back to the
            // main file.
            switch (GpxID)
            {

                case 1:
                    gpx = Hlavni;
                    break;
                case 2:
                    gpx = Vedlejsi;
                    break;
                case 3:
                    gpx = Technicke;
                    break;
                default:
                    gpx = Hlavni;
                    break;
            }
            List<ARItemDesc> seznam = new List<ARItemDesc>();
            //isolatedstorage je místo uložiště dat
            using IsolatedStorageFile fs = IsolatedStorageFile.GetUserStoreForApplication();

            //pokud neexistuje tak vrátí null
            if (!(fs.FileExists(gpx)))
                return null;

            else
            {
                // A single malformed waypoint (missing element, bad number) makes the whole load
                // return null, and no partial list is returned.
                try
                {
                    //nahraje soubor a zparsuje do XML
                    XDocument XSource;
                    using (var isoStream = new IsolatedStorageFileStream(gpx, FileMode.Open, fs))
                    {
                        XSource = XDocument.Load(isoStream);
                    }

                    //najde v XML všechny wpt - pozice
                    var downloadData = from query in XSource.Descendants("wpt")
                                       select query;

                    foreach (var wptdata in downloadData)
                    {
                        //naplní informaci o názvu a popisu
                        string name = wptdata.Element("name").Value;
                        string desc = wptdata.Element("desc").Value;

                        //naplní souřadnice
                        double lat = double.Parse(wptdata.Attribute("lat").Value, CultureInfo.InvariantCulture);
                        double lon = double.Parse(wptdata.Attribute("lon").Value, CultureInfo.InvariantCulture);
                        // The id is parsed, so a missing or non-numeric id still fails the load
                        // even though the value is never stored.
                        int id = int.Parse(wptdata.Element("id").Value);
                        // The image path is relative, so it resolves against the app package and
                        // not the downloaded file.
                        Uri uriImageSource = new Uri(wptdata.Element("image").Value, UriKind.Relative);
                        BitmapImage image = new BitmapImage(uriImageSource);
                        //založení instance třídy item a naplnění 
                        ARItemDesc item = new ARItemDesc
                        {
                            GeoLocation = new GeoCoordinate
                            {
                                Latitude = lat,
                                Longitude = lon
                            },
                            Content = name,
                            Popis = desc,
                            Image = image
                        };
                        //přidání informace do seznamu
                        seznam.Add(item);
                    }
                    return seznam;
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }
        /// <summary>
        /// Metoda která se volá při stahování .gpx souboru
        /// a uloží stažený stream do isolatedstorage
        /// </summary>
        /// <param name="mystr"></param>
        /// <param name="fileName">cesta</param>
        /// <returns></returns>
        public static bool SaveGpx(Stream mystr, string fileName)
        {
            using (IsolatedStorageFile oFile = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if ((oFile.FileExists(fileName)))
                {
                    oFile.DeleteFile(fileName);
                }

                using (IsolatedStorageFileStream outFile = oFile.OpenFile(fileName, FileMode.Create))
                {
                    mystr.CopyTo(outFile);
                }

            }
            // Always returns true; any failure shows up as an exception instead.
            return true;
        }
        /// <summary>
        /// Vybrání pomocí pro dělení do skupin
        /// </summary>
        /// <param name="i">typ gpx</param>
        /// <param name="ci">jazyk</param>
        /// <param name="getKey">metoda pro třídění</param>
        /// <param name="sort">zda je příznak k rozdělení do skupin</param>
        /// <returns></returns>
        public static List<Gpx> CreateGroups(int i, CultureInfo ci, Gpx.GetKeyDelegate getKey, Boolean sort)
        {
            //zavolá se metoda která nahraje gpx z uložiště
            List<ARItemDesc> bodyListTemp = LoadGpx(i);

            // Passes on the null from LoadGpx, meaning a missing or unreadable file.
            if (bodyListTemp == null)
                return null;

            //založení třídy pro třídění
            SortedLocaleGrouping slg = new SortedLocaleGrouping(ci);
            //seznam skupin
            List<Gpx> tempGroups = CreateGroups(slg);

            // Every culture group is created up front, so empty groups stay in the result, for
            // example letters with no point of interest.
            foreach (ARItemDesc eachItem in bodyListTemp)
            {
                //v každé skupině naležnou body prvního písmena
                int itemIndex = 0;
                //najde do jaké skupiny patří to první písmenu
                itemIndex = slg.GetGroupIndex((string)eachItem.Content);
                //pokud se v daném itemIndexu nacházel takovýto seznam tak se do tohu seznamu 
                if (itemIndex >= 0 && itemIndex < tempGroups.Count)
                {
                    tempGroups[itemIndex].Add(eachItem);
                }
            }

            if (sort)
            {
                foreach (var group in tempGroups)
                {
                    //seřadí dané skupiny
                    group.Sort(
                    delegate(ARItemDesc c0, ARItemDesc c1)
                    {
                        // Sorts with the culture's comparison, so accented names are ordered by
                        // local rules and not by code point.
                        return ci.CompareInfo.Compare((string)c0.Content, (string)c1.Content);
                    }
                    );
                }
            }
            return tempGroups;
        }
        /// <summary>
        /// Metoda která vytvoří seznam všech názvu které lze použít pro rozdělení do skupin 
        /// </summary>
        /// <param name="slg"></param>
        /// <returns></returns>
        static List<Gpx> CreateGroups(SortedLocaleGrouping slg)
        {
            // One empty group is made for each display name of the culture, in the culture's own
            // order.
            List<Gpx> list = new List<Gpx>();

            foreach (string key in slg.GroupDisplayNames)
            {
                list.Add(new Gpx(key));
            }

            return list;
        }
    }
}
