using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace splitbmp
{
    class BmpSplitter
    {
        [STAThread]
        static void Main(string[] args) {
            Console.WriteLine("Splits bitmaps into bite size (256x256) chunks.\n" );
            Console.WriteLine("BMPSPLIT bmpFile\n");

            try {
                if(args.Length != 1) {
                    throw(new System.ApplicationException("Invalid number of arguments."));
                }

                Image img = Image.FromFile(args[0]);
                string name = Path.GetFileNameWithoutExtension(args[0]);

                // cols counts tiles across the width and rows counts tiles down the height. These
                // counts round down until the remainder checks below add one for a partial edge
                // tile.
                int cols = img.Width / 256;
                int rows = img.Height / 256;

                int remWidth = img.Width % 256;
                int remHeight = img.Height % 256;

                if(remWidth != 0)
                    cols++;

                if(remHeight != 0)
                    rows++;

                Rectangle slicer = new Rectangle();
                Rectangle drawing = new Rectangle();

                drawing.X = drawing.Y = 0;

                int i;
                int j;
                for(int count=0; count<rows*cols; count++) {
                    // Tiles go left to right, then top to bottom. For a 600x300 image, cols is 3
                    // and rows is 2, so count 4 gives j=1 and i=1.
                    j = count/cols;
                    i = count-j*cols;

                    slicer.X = i*256;
                    slicer.Y = j*256;
                    // Edge tiles shrink to the pixels that are left. At X=512 in a 600-wide image
                    // the tile is 88 wide.
                    drawing.Width = slicer.Width = Math.Min(img.Width-slicer.X, 256);
                    drawing.Height = slicer.Height = Math.Min(img.Height-slicer.Y, 256);

                    // A palette format can't take a drawing surface, so those tiles are drawn in 32bpp.
                    Bitmap bmp = new Bitmap(slicer.Width, slicer.Height, (img.PixelFormat & PixelFormat.Indexed) != 0 ? PixelFormat.Format32bppArgb : img.PixelFormat);
                    Graphics gp = Graphics.FromImage(bmp);                        
                    
                    gp.DrawImage(img, drawing, slicer, GraphicsUnit.Pixel);
                    gp.Dispose();

                    // The file name takes the column index first, then the row index.
                    bmp.Save(name+i+"_"+j+".bmp", System.Drawing.Imaging.ImageFormat.Bmp);
                    bmp.Dispose();
                }
            } catch(FileNotFoundException e) {
                    Console.WriteLine(e.Message+" image file could not be found.");
            } catch(Exception e) {
                    Console.WriteLine(e.Message);
            }
        }
    }
}
