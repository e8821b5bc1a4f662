/*
 * Checks that a state saved into a .yace configuration gives a thumbnail scaled from its stored
 * Preview image, and that a file with no State context makes GetThumbnail throw.
 */
using System;
using System.Drawing;
using System.IO;
using Xunit;
using YACEEffects;
using YACERuntime;

namespace YACE.Tests
{
    public class ThumbnailTests
    {
        // FileSelectManager's state preview: a .yace file saved as MainWindow.saveState does, read by ThumbnailProvider
        [Fact]
        public void SavedStateGivesAThumbnailOfTheAskedSize()
        {
            using (TestMachine machine = new TestMachine())
            {
                string file = Path.Combine(machine.Folder, "state.yace");
                machine.Computer.writeMemory(0xD020, 2);
                Configuration context = new Configuration(file);
                context.createContext("Application").writeBool("Drive8Active", true);
                // Both drives go to saveState, and the Application context written just before
                // ends up in the same file.
                YACERuntime.YACE.saveState(context, machine.Computer, machine.Clock, new[] { machine.Drive8, machine.Drive9 });
                context.save();
                context.Dispose();

                ThumbnailProvider provider = new ThumbnailProvider();
                IntPtr hBitmap;
                WTS_ALPHATYPE alphaType;
                // The reader is disposed right after Initialize, so GetThumbnail works only from
                // what Initialize already read.
                using (StreamReader reader = new StreamReader(file)) provider.Initialize(reader);
                provider.GetThumbnail(168, out hBitmap, out alphaType);
                Assert.NotEqual(IntPtr.Zero, hBitmap);
                using (Bitmap thumbnail = Image.FromHbitmap(hBitmap))
                using (Bitmap preview = new Bitmap(new MemoryStream(Convert.FromBase64String(new Configuration(file).getContext("State").readString("Preview")))))
                {
                    Assert.Equal(168, thumbnail.Width);
                    // Height keeps the preview's aspect ratio using integer division, e.g. a
                    // 400x300 preview gives 168*300/400 = 126.
                    Assert.Equal(168 * preview.Height / preview.Width, thumbnail.Height);
                    // A matching top-left pixel shows the thumbnail is drawn from the stored
                    // Preview image.
                    Assert.Equal(preview.GetPixel(0, 0).ToArgb(), thumbnail.GetPixel(0, 0).ToArgb());
                }

                // a file without a state has no preview
                File.WriteAllText(file, "[/Application]\nDrive8Active=True\n");
                // The same provider is reused, so this second Initialize replaces the earlier
                // content.
                using (StreamReader reader = new StreamReader(file)) provider.Initialize(reader);
                Assert.Throws<InvalidOperationException>(() => provider.GetThumbnail(168, out hBitmap, out alphaType));
            }
        }
    }
}
