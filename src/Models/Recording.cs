/*
 * Row model for one recording that WPF can bind to. Status-like values come in pairs: an uppercase
 * member holds the value, and a lowercase property wraps it. The lowercase property raises
 * PropertyChanged under its own lowercase name, and only when the value actually differs. Bindings
 * that must refresh therefore need to target the lowercase names. Code that writes the uppercase
 * members directly changes the value without notifying the UI.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace PeltaVio.Models
{
        public class Recording : INotifyPropertyChanged
        {
            public int id { set; get; }

            public Boolean backgroundColorMark { set; get; }

            public String name { set; get; }

            public String path { set; get; }

            public String size { set; get; }

            public String time { set; get; }

            /// <summary>
            /// String != compares contents, so assigning equal text raises no event.
            /// </summary>
            public String convertStatus
            {
                get => ConvertStatus;
                set
                {
                    if (ConvertStatus != value)
                    {
                        ConvertStatus = value;
                        OnPropertyChanged(nameof(convertStatus));
                    }
                }
            }

            /// <summary>
            /// ConvertStatus is a public field, not a property, and WPF bindings resolve properties
            /// only, so bind to convertStatus.
            /// </summary>
            public String ConvertStatus = "";


            /// <summary>
            /// Plain auto-property; setting it directly bypasses the notification raised by
            /// convertStatusToolTip.
            /// </summary>
            public String ConvertStatusToolTip { set; get; }

            public String convertStatusToolTip
            {
                get => ConvertStatusToolTip;
                set
                {
                    if (ConvertStatusToolTip != value)
                    {
                        ConvertStatusToolTip = value;
                        OnPropertyChanged(nameof(convertStatusToolTip));
                    }
                }
            }

            public String Action { set; get; }

            public String action
            {
                get => Action;
                set
                {
                    if (Action != value)
                    {
                        Action = value;
                        OnPropertyChanged(nameof(action));
                    }
                }
            }


            public String ActionToolTip { set; get; }

            public String actionToolTip
            {
                get => ActionToolTip;
                set
                {
                    if (ActionToolTip != value)
                    {
                        ActionToolTip = value;
                        OnPropertyChanged(nameof(actionToolTip));
                    }
                }
            }

            public String text { set; get; }

            /// <summary>
            /// The recognizer's result as it came, each line with its "[start,end]" times, for SRT.
            /// </summary>
            public String timedText { set; get; }


            /// <summary>
            /// Values go through the lowercase setters, but no handler can be attached yet, so no
            /// event is observed. timedText is left null, and text defaults to empty.
            /// </summary>
            public Recording(int id, Boolean backgroundColorMark, String name, String path, String size, String time, String convertStatus, String convertStatusToolTip, String action, String actionToolTip,String text="")
            {
                this.id = id;
                this.backgroundColorMark = backgroundColorMark;
                this.name = name;
                this.path = path;
                this.size = size;
                this.time = time;
                this.convertStatus = convertStatus;
                this.convertStatusToolTip = convertStatusToolTip;
                this.action = action;
                this.actionToolTip = actionToolTip;
                this.text = text;
            }

            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// With no subscribers PropertyChanged is null, and ?. skips the call.
            /// </summary>
            protected virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

        }
}
