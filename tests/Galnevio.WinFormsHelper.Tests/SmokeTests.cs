using System;
using System.Windows.Forms;
using Galnevio.WinFormsHelper.Classes;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Galnevio.WinFormsHelper.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void Timer()
        {
            HiPerfTimer t = new HiPerfTimer();
            t.Start();
            System.Threading.Thread.Sleep(50);
            t.Stop();
            Assert.True(t.Duration >= 0.05, t.Duration.ToString());
            Form f = new Form();
            f.Show();
            Console.WriteLine(Environment.Version + " " + Type.GetType("Mono.Runtime"));
            f.Close();
        }
    }
}
