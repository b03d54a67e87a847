/*
 * Base for bindable view models that raises property-change notifications either from a lambda
 * naming the property or from a setter through SetProperty, which notifies only when the stored
 * value changes.
 */
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace LorroTix.ViewModels.Base
{
    public abstract class ExtendedBindableObject : BindableObject
    {
        public void RaisePropertyChanged<T>(Expression<System.Func<T>> property)
        {
            // For () => Title the lambda body is a member access, so the name raised is "Title".
            var name = GetMemberInfo(property).Name;
            OnPropertyChanged(name);
        }

        private System.Reflection.MemberInfo GetMemberInfo(Expression expression)
        {
            MemberExpression member;
            var lambda = (LambdaExpression)expression;
            // A conversion wrapped around the member access arrives as a unary node whose operand
            // is the member access; any other body shape fails the cast.
            if (lambda.Body is UnaryExpression unayExp)
            {
                var operand = unayExp.Operand;
                member = (MemberExpression)operand;
            }
            else
            {
                member = (MemberExpression)lambda.Body;
            }
            return member.Member;
        }

        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            // object.Equals handles null on either side, so assigning null over null returns false
            // and raises nothing.
            if (object.Equals(storage, value))
            {
                return false;
            }
            storage = value;
            // propertyName is filled with the calling property's name through CallerMemberName.
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}
