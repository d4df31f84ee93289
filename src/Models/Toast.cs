/*
 * Label that removes itself from its parent Panel once a delay passes.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Controls;

namespace PeltaVio.Models
{
    public class Toast : Label
    {
        public Toast()
        {
        }

        public void SetTimeClose(TimeSpan time)
        {
            // A background thread sleeps for the given time, then marshals the removal onto the UI
            // thread via Dispatcher. If Parent isn't a Panel at that point, the label stays.
            new Thread(new ThreadStart(() =>
            {
                Thread.Sleep(time);
                if (this.Parent is Panel)
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        (this.Parent as Panel).Children.Remove(this);
                    }));
                }
            }))
            { IsBackground = true }
            .Start();
        }
    }
}
