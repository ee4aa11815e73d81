/*
 * Raises property-change notifications either by name or from a lambda naming the member, and
 * raises plain events with empty arguments; the expression overload resolves the name and hands it
 * to the string overload.
 */
using System;
using System.Linq.Expressions;
using System.ComponentModel;

namespace Galrivan.RWCybleTool.Utils
{
    public class NotifyPropertyChangedBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Reading the event into a local first keeps the null check and the call on the same
            // delegate.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnPropertyChanged<TProp>(Expression<Func<TProp>> expression)
        {
            // For () => Name the body is a member access whose name is "Name"; a body such as a
            // method call gives null here.
            MemberExpression body = expression.Body as MemberExpression;
            if (body == null)
            {
                throw new ArgumentException("Coding error : 'expression' of OnPropertyChanged() should be a member expression");
            }
            this.OnPropertyChanged(body.Member.Name);
        }

        /// <summary>
        /// Does nothing when the passed delegate is null, for example when it has no subscribers.
        /// </summary>
        protected virtual void OnEventArgsEmpty(EventHandler<EventArgs> handler)
        {
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
