using System;
using System.Threading.Tasks;

namespace Utility.Sound
{
    public enum TypeSound
    {
        Exclamation,
        Error,
        Even,
        Ok
    }

    public static class Beep
    {
        /// <summary>
        /// Plays the sound of the given type on a background task, so the caller does not wait
        /// for it.
        /// </summary>
        public static void AssincronoBeep(TypeSound tipo)
        {
            Task.Run(() =>
            {
                switch (tipo)
                {
                    case TypeSound.Exclamation:
                        Console.Beep(600, 300);
                        break;
                    case TypeSound.Error:
                        Console.Beep(300, 600);
                        break;
                    case TypeSound.Even:
                        Console.Beep(1000, 100);
                        break;
                    case TypeSound.Ok:
                        Console.Beep(1500, 300);
                        break;
                }
            });
        }
    }
}
