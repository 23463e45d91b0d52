/*
 * Plays a GIF as a WPF animation. Each frame is re-encoded as a PNG-backed BitmapImage, and the
 * frames go on an object key-frame timeline that swaps the Source of the gifArea element. Frames
 * and their delays come from a process-wide cache keyed by file path, which the static directory
 * loader fills ahead of time. If the path is not cached, the frames are decoded from AnimationPath
 * when the control loads. AnimationPath, FrameInterval and IsForever are read only at Loaded, so
 * later changes take effect only on the next load.
 */
using Selnevel.IJ.Common.Utility;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace Selnevel.IJ.Common.View.Views
{
    /// <summary>
    /// AnimationGIFControl.xaml の相互作用ロジック
    /// </summary>
    public partial class AnimationGIFControl : DirectionFocusUserControl
    {
        #region private field.

        /// <summary>
        /// Property id passed to GetPropertyItem in AnalyzeGif; the item holds one 4-byte delay per
        /// frame, read at offset frame index times 4.
        /// </summary>
        private static readonly int PropertyTagFrameDelay = 20736;
        /// <summary>
        /// Static, so every instance shares it; keys are the exact strings Directory.GetFiles
        /// returned, compared case-sensitively.
        /// </summary>
        private static readonly Dictionary<string, List<GIFInfo>> GifInfoDictionary = new();

        #endregion
        /// <summary>実行するGIFアニメーションを繰り返し実行するかを表す値を取得または設定します。</summary>
        public bool IsForever { get; set; } = true;

        public AnimationGIFControl()
        {
            InitializeComponent();
            // Work is deferred to Loaded, when gifArea exists and the properties set in XAML have
            // been applied.
            Loaded += AnimationGIFControl_Loaded;
        }

        private void AnimationGIFControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // A null, empty or missing path leaves the control blank without logging.
                if (!File.Exists(AnimationPath))
                {
                    return;
                }

                List<GIFInfo> gifPlayInfo;

                // A cache hit needs AnimationPath spelled exactly like the cached key; a relative
                // path misses an entry stored under an absolute one. A file decoded here is not
                // added to the cache, so it is decoded again on each load.
                if (!IsAlreadyLoaded(out gifPlayInfo))
                {
                    gifPlayInfo = LoadGifFile();
                }

                if (gifPlayInfo != null)
                {
                    StartGIFAnimation(gifPlayInfo);
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, leaving no frames shown.
                CrossModelHandler.TraceLog("AnimationGifControl Error:" + ex.Message);
            }
        }

        /// <summary>実行するGIFアニメーションのパスを取得または設定します。</summary>
        public string AnimationPath { get; set; }

        /// <summary>GIFアニメーションの再生間隔(ms)を取得または設定します。</summary>
        public int FrameInterval { get; set; }

        /// <summary>
        /// GIFファイルをキャッシュに読み込みます。
        /// </summary>
        /// <param name="directoryPath">キャッシュするGIFファイルのあるフォルダを指定します。</param>
        public static void LoadGifFile(string directoryPath)
        {
            if (!Directory.Exists(directoryPath))
            {
                return;
            }

            var gifFiles = Directory.GetFiles(directoryPath, "*.gif", SearchOption.AllDirectories);
            foreach (var file in gifFiles)
            {
                var gifInfo = AnalyzeGif(file);
                // Add throws if a path is already cached, so loading the same or an overlapping
                // directory twice stops partway, keeping the files added before it.
                GifInfoDictionary.Add(file, gifInfo);
            }
        }

        /// <summary>
        /// すでにキャッシュ済みかを取得します。
        /// </summary>
        /// <param name="gifPlayInfo">キャッシュ済みの場合に値を設定します。</param>
        /// <returns>true:キャッシュ済み。false:キャッシュされていない。</returns>
        private bool IsAlreadyLoaded(out List<GIFInfo> gifPlayInfo)
        {
            return GifInfoDictionary.TryGetValue(AnimationPath, out gifPlayInfo);
        }

        /// <summary>
        /// GIFファイルまたは、キャッシュ済みのGIF情報を読み込みます。
        /// </summary>
        /// <returns>GIFを解析した情報。</returns>
        private List<GIFInfo> LoadGifFile()
        {
            return AnalyzeGif(AnimationPath);
        }

        private static List<GIFInfo> AnalyzeGif(string path)
        {
            var gifInfo = new List<GIFInfo>();
            using (var img = System.Drawing.Image.FromFile(path))
            {
                // Only the first frame dimension is used; its frame count drives the loop.
                var fd = new FrameDimension(img.FrameDimensionsList[0]);
                for (var i = 0; i < img.GetFrameCount(fd); i++)
                {
                    // Each frame is built on the application's UI thread so the BitmapImage
                    // belongs to it; Invoke is synchronous, so the lambda sees this iteration's i
                    // while img is still open.
                    Application.Current.Dispatcher.Invoke(
                        new Action(() =>
                        {
                            img.SelectActiveFrame(fd, i);
                            using (var ms = new MemoryStream())
                            {
                                img.Save(ms, ImageFormat.Png);

                                var bmpSource = new BitmapImage();
                                bmpSource.BeginInit();
                                // OnLoad makes the bitmap read the whole stream at EndInit, so it
                                // stays usable after the MemoryStream is disposed.
                                bmpSource.CacheOption = BitmapCacheOption.OnLoad;
                                bmpSource.StreamSource = ms;
                                bmpSource.EndInit();

                                // The delay is multiplied by 10 because GIF delays are in
                                // hundredths of a second; a stored 5 becomes 50 ms.
                                var gif = new GIFInfo
                                {
                                    BitmapImage = bmpSource,
                                    PlayTime = BitConverter.ToUInt32(img.GetPropertyItem(PropertyTagFrameDelay).Value, i * 4) * 10,
                                };
                                gifInfo.Add(gif);
                            }
                        }));
                }
            }

            return gifInfo;
        }

        private void StartGIFAnimation(List<GIFInfo> gifPlayInfo)
        {
            var story = new Storyboard();
            var objectUsingKeyFrames = new ObjectAnimationUsingKeyFrames();
            // The target is found by gifArea's name, resolved against gifArea when Begin is
            // called.
            Storyboard.SetTargetName(objectUsingKeyFrames, gifArea.Name);
            Storyboard.SetTargetProperty(objectUsingKeyFrames, new PropertyPath(System.Windows.Controls.Image.SourceProperty));
            if (IsForever)
            {
                // Without Forever the timeline plays once and, with the default fill behavior,
                // keeps the last frame on screen.
                objectUsingKeyFrames.RepeatBehavior = RepeatBehavior.Forever;
            }

            var totalFrameInterval = TimeSpan.Zero;

            // Each frame's key time is the sum of the earlier delays: delays 100, 100 and 200 ms
            // give key times 0, 100 and 200 and a 400 ms duration.
            for (var i = 0; i < gifPlayInfo.Count; i++)
            {
                var objectKeyFrameOuter = new DiscreteObjectKeyFrame
                {
                    KeyTime = totalFrameInterval,
                    Value = gifPlayInfo[i].BitmapImage,
                };
                objectUsingKeyFrames.KeyFrames.Add(objectKeyFrameOuter);

                // A non-zero FrameInterval replaces every frame's own delay; 50 with three frames
                // gives 0, 50, 100 and a 150 ms cycle.
                totalFrameInterval += new TimeSpan(0, 0, 0, 0, FrameInterval == 0 ? (int)gifPlayInfo[i].PlayTime : FrameInterval);
            }

            // Using the full total keeps the last frame up for its own delay before a repeat
            // restarts at zero.
            objectUsingKeyFrames.Duration = totalFrameInterval;
            story.Children.Add(objectUsingKeyFrames);
            story.Begin(gifArea);
        }
    }

    /// <summary>
    /// GIFのフレーム情報を保持するクラス
    /// </summary>
    [SuppressMessage("Microsoft.Style", "CheckNamespace", Justification = "変更はしない")]
    internal class GIFInfo
    {
        /// <summary>フレームのBitMap情報を取得または設定します。</summary>
        internal BitmapImage BitmapImage { get; set; }

        /// <summary>再生時間情報を取得または設定します。</summary>
        internal uint PlayTime { get; set; }
    }
}
