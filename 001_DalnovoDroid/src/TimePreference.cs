/*
 * A dialog preference for a time of day. The dialog shows a TimePicker preset with the last hour
 * and minute, and an accepted choice is stored as an hour:minute string. The summary shows the
 * time zero-padded and followed by Uhr. The last values are kept in two fields that the
 * constructor, OnSetInitialValue and OnDialogClosed update.
 */
using System;
using Android.Preferences;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.OS;


namespace Dalnovo.Droid
{
    public class TimePreference : DialogPreference
    {
        private TimePicker _picker = null;
        private int _lastHour = 0;
        private int _lastMinute = 0;

        public TimePreference(Context ctxt, IAttributeSet attrs) : base(ctxt, attrs) 
        {
            // The XML defaultValue is read at construction so the summary shows a time before
            // OnSetInitialValue runs; a value such as 22:00 gives hour 22 and minute 0.
            for (int i = 0; i < attrs.AttributeCount; ++i) {
                if (attrs.GetAttributeName(i) == "defaultValue") {
                    var times = attrs.GetAttributeValue(i).Split(':');
                    _lastHour = int.Parse(times[0]);
                    _lastMinute = int.Parse(times[1]);
                    break;
                }
            }
            
            SetSummary(_lastHour, _lastMinute);
        }

        protected override View OnCreateDialogView()
        {
            // A new picker is made for each dialog, and OnBindDialogView then sets its time.
            _picker = new TimePicker(Context);
            return _picker;
        }

        protected override void OnBindDialogView(View view)
        {
            base.OnBindDialogView(view);

            // From API 23 the picker has Hour and Minute; older versions use CurrentHour and
            // CurrentMinute.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M) {
                _picker.Hour = _lastHour;
                _picker.Minute = _lastMinute;
            } else { 
                _picker.CurrentHour = new Java.Lang.Integer(_lastHour);       
                _picker.CurrentMinute = new Java.Lang.Integer(_lastMinute);
            }
        }

        protected override void OnDialogClosed(bool positiveResult)
        {
            base.OnDialogClosed(positiveResult);

            if (positiveResult) {
                if (Build.VERSION.SdkInt >= BuildVersionCodes.M) {
                    _lastHour = _picker.Hour;
                    _lastMinute = _picker.Minute;
                } else {
                    _lastHour = (int)_picker.CurrentHour;
                    _lastMinute = (int)_picker.CurrentMinute;
                }

                // The time is stored without padding, so 8:05 becomes "8:5", and OnSetInitialValue
                // reads it back with int.Parse. A change listener that returns false stops the
                // save, yet the fields and the summary still take the new time.
                var time = string.Format("{0}:{1}", _lastHour, _lastMinute);
                if (CallChangeListener(time)){
                    PersistString(time);
                }

                SetSummary(_lastHour, _lastMinute);
            }
        }

        protected override void OnSetInitialValue(bool restorePersistedValue, Java.Lang.Object defaultValue)
        {
            string time = string.Empty;

            // Restoring uses the stored string, falling back to the default value, or to 12:00
            // when there is no default.
            if (restorePersistedValue) {
                if (defaultValue == null) {
                    time = GetPersistedString("12:00");
                } else {
                    time = GetPersistedString((string)defaultValue);
                }
            } else {
                time = (string)defaultValue;
            }

            var times = time.Split(':');
            _lastHour = int.Parse(times[0]);
            _lastMinute = int.Parse(times[1]);

            SetSummary(_lastHour, _lastMinute);
        }

        private void SetSummary(int hour, int minute)
        {
            Summary = string.Format("{0:00}:{1:00} Uhr", hour, minute);
        }

    }
}
