using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Thorlabs.MotionControl.Tools.WPF
{
    /// <summary>
    /// View-model base: raises PropertyChanged for a property named by string or by a lambda.
    /// </summary>
    public abstract class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            RaisePropertyChanged(GetPropertyName(propertyExpression));
        }

        protected static string GetPropertyName<T>(Expression<Func<T>> propertyExpression)
        {
            Expression body = propertyExpression.Body;
            // A Convert node wraps the member when the lambda's type differs from the property's,
            // e.g. an int property read as object.
            if (body is UnaryExpression unary)
            {
                body = unary.Operand;
            }
            if (body is MemberExpression member)
            {
                // Only the last member is named: () => A.B gives "B". A field is accepted too.
                return member.Member.Name;
            }
            // Method calls, constants and other bodies end up here.
            throw new ArgumentException("The expression does not name a property", nameof(propertyExpression));
        }
    }
}
