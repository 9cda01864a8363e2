// Stands in for FFImageLoading.Transformations: transformation settings kept on the image; the text screen draws no pixels.
using FFImageLoading.Work;

namespace FFImageLoading.Transformations
{
    /// <summary>
    /// Only a key here; FFImageLoading's transformations also rework the loaded bitmap.
    /// </summary>
    public abstract class TransformationBase : ITransformation
    {
        public abstract string Key { get; }
    }

    public class RoundedTransformation : TransformationBase
    {
        public double Radius { get; set; }
        public double CropWidthRatio { get; set; } = 1d;
        public double CropHeightRatio { get; set; } = 1d;
        public double BorderSize { get; set; }
        public string BorderHexColor { get; set; }

        public override string Key => $"RoundedTransformation,radius={Radius},cropWidthRatio={CropWidthRatio},cropHeightRatio={CropHeightRatio},borderSize={BorderSize},borderHexColor={BorderHexColor}";
    }

    public class CircleTransformation : TransformationBase
    {
        public double BorderSize { get; set; }
        public string BorderHexColor { get; set; }

        public override string Key => $"CircleTransformation,borderSize={BorderSize},borderHexColor={BorderHexColor}";
    }
}
