// Stand-in for UIWidgets.Spinner of the "New UI Widgets" asset (Asset Store): an int up/down input
// field. The value is kept within Min and Max, shown as the field's text, and each change is sent
// to onValueChangeInt; Plus and Minus are its two buttons, moving it by Step, and a number typed
// in the field sets it.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UIWidgets
{
    public class Spinner : InputField
    {
        [System.Serializable]
        public class OnChangeEventInt : UnityEvent<int>
        {
        }

        [SerializeField]
        int _min = -100;

        [SerializeField]
        int _max = 100;

        [SerializeField]
        int _step = 1;

        [SerializeField]
        int _value = 0;

        public OnChangeEventInt onValueChangeInt = new OnChangeEventInt();

        public int Min
        {
            get { return _min; }
            set { _min = value; }
        }

        public int Max
        {
            get { return _max; }
            set { _max = value; }
        }

        public int Step
        {
            get { return _step; }
            set { _step = value; }
        }

        public int Value
        {
            get { return _value; }
            set
            {
                // The value it holds changes nothing; the field shows the value kept.
                if (value == _value) return;
                int v = value < _min ? _min : value > _max ? _max : value;
                if (v != _value)
                {
                    _value = v;
                    onValueChangeInt.Invoke(_value);
                }
                text = _value.ToString();
            }
        }

        protected override void Awake()
        {
            base.Awake();
            text = _value.ToString();
            onValueChanged.AddListener(typed =>
            {
                int v;
                if (int.TryParse(typed, out v)) Value = v;
            });
        }

        public void Plus()
        {
            Value = _value + _step;
        }

        public void Minus()
        {
            Value = _value - _step;
        }
    }
}
