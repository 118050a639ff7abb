// Replacement of the maker's WelmeLio framework (not served): written from the project's callers.
using System;
using System.Reflection;
using WelmeLio.Core.ActionUndoStructure.Interfaces;

namespace WelmeLio.Core.ActionUndoStructure.UndoAction
{
    /// <summary>A property change of an object, recorded with the value it had: undo puts that value back, redo the value it was changed to.</summary>
    public class UndoPropertySet : IActionUndo
    {
        private readonly PropertyInfo _property;
        private object _otherValue;

        public UndoPropertySet(object target, string propertyName, object oldValue)
        {
            Target = target ?? throw new ArgumentNullException(nameof(target));
            PropertyName = propertyName;
            _otherValue = oldValue;
            _property = target.GetType().GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?? throw new ArgumentException("No property '" + propertyName + "' on " + target.GetType().Name, nameof(propertyName));
        }

        public object Target { get; }

        public string PropertyName { get; }

        public void Undo()
        {
            Swap();
        }

        public void Redo()
        {
            Swap();
        }

        private void Swap()
        {
            object current = _property.GetValue(Target);
            _property.SetValue(Target, _otherValue);
            _otherValue = current;
        }
    }
}
