/*
 * Rotates an image file clockwise by a multiple of 90 degrees and writes the result as a bitmap;
 * Main forwards exactly three arguments to this and turns any exception into exit code 1.
 */
using System;

namespace MelraNex
{
    /// <summary>
    /// 同步助手工具，仅供同步助手内部使用。
    /// 退出码格式请参考MSDN：http://msdn.microsoft.com/zh-cn/library/system.environment.exitcode.aspx
    ///
    /// 参数个数不为3时不做任何处理直接退出。
    /// 传参数列表：
    /// 第一个为 源文件绝对路径，第二个为 目的文件绝对路径，第三个为 旋转角度值，仅支持 90, 180, 270（表示顺时针旋转）
    /// </summary>
    class Program
    {
        private static void SaveRotatedImage(string pathSrc, string pathDst, string angle)
        {
            var degrees = 0;

            // An angle that is not an integer or not a multiple of 90, such as "45", writes
            // nothing and returns normally.
            if(int.TryParse(angle,out degrees) && degrees%90 == 0){

                using (var img = System.Drawing.Image.FromFile(pathSrc))
                {
                    // The remainder maps 450 to 90 and 630 to 270.
                    switch (degrees%360)
                    {
                        case 90:
                            img.RotateFlip(System.Drawing.RotateFlipType.Rotate90FlipNone);
                            break;
                        case 180:
                            img.RotateFlip(System.Drawing.RotateFlipType.Rotate90FlipNone);
                            img.RotateFlip(System.Drawing.RotateFlipType.Rotate90FlipNone);
                            break;
                        case 270:
                            img.RotateFlip(System.Drawing.RotateFlipType.Rotate270FlipNone);
                            break;
                        default:
                            img.RotateFlip(System.Drawing.RotateFlipType.Rotate270FlipNone);
                            break;
                    }

                    // The output is always bitmap encoded, whatever extension pathDst has.
                    img.Save(pathDst, System.Drawing.Imaging.ImageFormat.Bmp);
                }
            }
        }

        static void Main(string[] args)
        {
            try
            {
                if (args.Length == 3)
                {
                    SaveRotatedImage(args[0], args[1], args[2]);
                }
                // Also reached when the argument count is wrong or the angle was rejected, so 0
                // does not prove a file was written.
                Environment.ExitCode = 0;
            }
            catch
            {
                // For example, a missing source or an unwritable destination ends here.
                Environment.ExitCode = 1;
            }
        }
    }
}
