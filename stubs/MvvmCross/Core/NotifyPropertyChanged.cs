// Replacement of MvvmCross core (not served by any registry): MvxNotifyPropertyChanged.
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using MvvmCross.Platform.Core;

namespace MvvmCross.Core.ViewModels
{
    /// <summary>
    /// INotifyPropertyChanged base. Events are raised through the main-thread dispatcher, so they run
    /// inline on the UI thread (or when no dispatcher is registered) and are queued from other threads.
    /// </summary>
    public abstract class MvxNotifyPropertyChanged : MvxMainThreadDispatchingObject, INotifyPropertyChanged
    {
        /// <inheritdoc/>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Raises <see cref="PropertyChanged"/> for the property the expression reads (<c>() => Name</c>).</summary>
        public void RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            RaisePropertyChanged(GetPropertyName(property));
        }

        /// <summary>Raises <see cref="PropertyChanged"/> for the named property (empty means all properties).</summary>
        public void RaisePropertyChanged([CallerMemberName] string whichProperty = "")
        {
            RaisePropertyChanged(new PropertyChangedEventArgs(whichProperty));
        }

        /// <summary>Raises <see cref="PropertyChanged"/> with the given arguments on the main thread.</summary>
        public virtual void RaisePropertyChanged(PropertyChangedEventArgs changedArgs)
        {
            InvokeOnMainThread(() => PropertyChanged?.Invoke(this, changedArgs));
        }

        /// <summary>Tells listeners that every property may have changed.</summary>
        public void RaiseAllPropertiesChanged()
        {
            RaisePropertyChanged(string.Empty);
        }

        /// <summary>
        /// Stores the value and raises <see cref="PropertyChanged"/> when it differs from the stored one by
        /// <see cref="object.Equals(object, object)"/> (a type with only IEquatable&lt;T&gt; compares by reference).
        /// </summary>
        /// <returns>True when the value changed.</returns>
        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (Equals(storage, value))
            {
                return false;
            }

            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        private static string GetPropertyName<T>(Expression<Func<T>> property)
        {
            var body = property?.Body;
            if (body is UnaryExpression unary)
            {
                body = unary.Operand;
            }

            if (body is MemberExpression member)
            {
                return member.Member.Name;
            }

            throw new ArgumentException("The expression must read a property, e.g. () => Name", nameof(property));
        }
    }
}
