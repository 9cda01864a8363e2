// Stands in for FFImageLoading (Xamarin.FFImageLoading.Forms): CachedImage is a Xamarin.Forms Image showing its Source, with the image service's setup calls.
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace FFImageLoading.Cache
{
    public enum CacheType { Memory, Disk, All, None }
}

namespace FFImageLoading.Work
{
    public interface ITransformation
    {
        string Key { get; }
    }
}

namespace FFImageLoading.Helpers
{
    public interface IMiniLogger
    {
        void Debug(string message);
        void Error(string errorMessage);
        void Error(string errorMessage, Exception ex);
    }
}

namespace FFImageLoading.Config
{
    public class Configuration
    {
        public bool VerboseLogging { get; set; }
        public bool VerbosePerformanceLogging { get; set; }
        public bool VerboseMemoryCacheLogging { get; set; }
        public bool VerboseLoadingCancelledLogging { get; set; }
        public Helpers.IMiniLogger Logger { get; set; }
    }
}

namespace FFImageLoading
{
    public interface IImageService
    {
        Config.Configuration Config { get; }
        void Initialize(Config.Configuration configuration);
    }

    public class ImageService : IImageService
    {
        static readonly ImageService _instance = new ImageService();

        public static IImageService Instance => _instance;

        public Config.Configuration Config { get; private set; } = new Config.Configuration();

        public void Initialize(Config.Configuration configuration)
        {
            Config = configuration ?? new Config.Configuration();
            if (Config.VerboseLogging)
                Config.Logger?.Debug("Image service initialized");
        }
    }
}

namespace FFImageLoading.Forms
{
    public class ImageSourceConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return null;
            return Uri.TryCreate(value, UriKind.Absolute, out var uri) && uri.Scheme != "file"
                ? ImageSource.FromUri(uri)
                : ImageSource.FromFile(value);
        }
    }

    /// <summary>
    /// CachedImage derives from Xamarin.Forms Image in this stub, so Source is drawn as a plain
    /// image and the cache, downsampling, placeholder and transformation properties are only
    /// stored; FFImageLoading's CachedImage derives from View and its renderer applies them while
    /// loading.
    /// </summary>
    public class CachedImage : Image
    {
        public static readonly BindableProperty CacheTypeProperty = BindableProperty.Create(nameof(CacheType), typeof(Cache.CacheType?), typeof(CachedImage), default(Cache.CacheType?));
        public Cache.CacheType? CacheType { get => (Cache.CacheType?)GetValue(CacheTypeProperty); set => SetValue(CacheTypeProperty, value); }

        public static readonly BindableProperty DownsampleToViewSizeProperty = BindableProperty.Create(nameof(DownsampleToViewSize), typeof(bool), typeof(CachedImage), default(bool));
        public bool DownsampleToViewSize { get => (bool)GetValue(DownsampleToViewSizeProperty); set => SetValue(DownsampleToViewSizeProperty, value); }

        public static readonly BindableProperty LoadingPlaceholderProperty = BindableProperty.Create(nameof(LoadingPlaceholder), typeof(ImageSource), typeof(CachedImage), default(ImageSource));
        [TypeConverter(typeof(ImageSourceConverter))]
        public ImageSource LoadingPlaceholder { get => (ImageSource)GetValue(LoadingPlaceholderProperty); set => SetValue(LoadingPlaceholderProperty, value); }

        public static readonly BindableProperty ErrorPlaceholderProperty = BindableProperty.Create(nameof(ErrorPlaceholder), typeof(ImageSource), typeof(CachedImage), default(ImageSource));
        [TypeConverter(typeof(ImageSourceConverter))]
        public ImageSource ErrorPlaceholder { get => (ImageSource)GetValue(ErrorPlaceholderProperty); set => SetValue(ErrorPlaceholderProperty, value); }

        public static readonly BindableProperty TransformPlaceholdersProperty = BindableProperty.Create(nameof(TransformPlaceholders), typeof(bool), typeof(CachedImage), true);
        public bool TransformPlaceholders { get => (bool)GetValue(TransformPlaceholdersProperty); set => SetValue(TransformPlaceholdersProperty, value); }

        public static readonly BindableProperty TransformationsProperty = BindableProperty.Create(nameof(Transformations), typeof(List<Work.ITransformation>), typeof(CachedImage), default(List<Work.ITransformation>),
            defaultValueCreator: bindable => new List<Work.ITransformation>());
        public List<Work.ITransformation> Transformations { get => (List<Work.ITransformation>)GetValue(TransformationsProperty); set => SetValue(TransformationsProperty, value); }
    }
}

namespace FFImageLoading.Forms.Platform
{
    public class CachedImageRenderer
    {
        /// <summary>
        /// Init does nothing in this stub; in FFImageLoading it sets up the platform renderer for
        /// CachedImage, and on Android the argument chooses the fast renderer.
        /// </summary>
        public static void Init(bool? enableFastRenderer)
        {
        }
    }
}
