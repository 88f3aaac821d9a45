/*
 * Adds a description object and an image to an ARItem; only setting Image to a different value
 * calls NotifyPropertyChanged.
 */
using GART.Data;
using System.Windows.Media.Imaging;

namespace DP
{
    public class ARItemDesc : ARItem
    {
        public object Popis { get; set; }
        private BitmapImage image;
        public BitmapImage Image
        {
            get
            {
                return image;
            }
            set { if (image != value) { image = value; NotifyPropertyChanged(() => Image); } }
        }
    }
}
