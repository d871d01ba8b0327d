using System;
using System.IO;
using System.Windows.Forms;

namespace Styx.AS.Client.Test
{
    static class Program
    {
        /// <summary>
        /// Аргументы: файл с контейнером в base64 и тип контейнера (0 подписанный, 1 зашифрованный).
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            string container = args.Length > 0 ? File.ReadAllText(args[0]) : "";
            int type = args.Length > 1 ? int.Parse(args[1]) : 0;
            Application.Run(new viewcontainerForm(container, type));
        }
    }
}
