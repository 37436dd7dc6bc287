// The start: the Android host's part (MainActivity: Forms.Init, LoadApplication(new App())) played
// by the stand-in, then commands from standard input act on the shown page as a person would,
// until the input closes. Commands: see Driver.Do.
using System;
using System.Threading;

namespace WelneVik.FormsHost
{
    static class Program
    {
        static void Main()
        {
            Host.Start();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                Thread.Sleep(300);
                try
                {
                    Driver.Do(line);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("[error] " + ex);
                }
            }
            Thread.Sleep(1500);
        }
    }
}
