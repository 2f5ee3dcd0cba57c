// Stand-in for the QuickBlox chat SDK (its cloud can't be had here; dialogs and messages live in an in-memory store).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;

namespace Quickblox.Sdk.GeneralDataModel.Filters
{
    public enum SearchOperators
    {
        EQ
    }

    public enum SortOperator
    {
        ASC,
        DESC
    }

    /// <summary>
    /// One condition of a query. The field is named by a lambda such as
    /// <c>() =&gt; new Message().ChatDialogId</c>; only the member's name is kept, and it is
    /// matched against the property of the same name on the stored objects.
    /// </summary>
    public abstract class Filter
    {
        protected Filter(LambdaExpression property)
        {
            FieldName = MemberName(property);
        }

        internal string FieldName { get; }

        internal virtual bool IsSort
        {
            get { return false; }
        }

        internal virtual bool Descending
        {
            get { return false; }
        }

        internal virtual bool Matches(object item)
        {
            return true;
        }

        /// <summary>The value of the named field on item, or null when it has no such field.</summary>
        internal object ValueOf(object item)
        {
            var property = item == null ? null : item.GetType().GetProperty(FieldName);
            return property == null ? null : property.GetValue(item);
        }

        /// <summary>Field values and filter values are compared as invariant text; enums as their numbers.</summary>
        internal static string Normalize(object value)
        {
            if (value == null)
            {
                return null;
            }

            if (value is Enum)
            {
                return Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
            }

            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static string MemberName(LambdaExpression property)
        {
            if (property == null)
            {
                throw new ArgumentNullException(nameof(property));
            }

            Expression body = property.Body;
            while (body is UnaryExpression unary)
            {
                body = unary.Operand;
            }

            if (body is MemberExpression member)
            {
                return member.Member.Name;
            }

            throw new ArgumentException("The filter lambda must name a field, e.g. () => new Message().DateSent.", nameof(property));
        }
    }

    /// <summary>Keeps the items whose field equals the value.</summary>
    public class FieldFilter<T> : Filter
    {
        private readonly T _value;

        public FieldFilter(Expression<Func<T>> property, T value) : base(property)
        {
            _value = value;
        }

        internal override bool Matches(object item)
        {
            return Normalize(ValueOf(item)) == Normalize(_value);
        }
    }

    /// <summary>
    /// Keeps the items whose field satisfies the operator against the value. For a non-text
    /// field a text value may list several values separated by commas ("2,3"); the item matches
    /// when its field equals any of them.
    /// </summary>
    public class FieldFilterWithOperator<T> : Filter
    {
        private readonly SearchOperators _operator;
        private readonly string[] _values;

        public FieldFilterWithOperator(SearchOperators searchOperator, Expression<Func<T>> property, object value) : base(property)
        {
            _operator = searchOperator;
            if (value is string text && typeof(T) != typeof(string))
            {
                _values = text.Split(',').Select(part => part.Trim()).Where(part => part.Length > 0).ToArray();
            }
            else
            {
                _values = new[] { Normalize(value) };
            }
        }

        internal override bool Matches(object item)
        {
            switch (_operator)
            {
                case SearchOperators.EQ:
                    return _values.Contains(Normalize(ValueOf(item)));
                default:
                    return false;
            }
        }
    }

    /// <summary>Orders the results by the field; the first sort filter added is the main order.</summary>
    public class SortFilter<T> : Filter
    {
        private readonly SortOperator _direction;

        public SortFilter(SortOperator direction, Expression<Func<T>> property) : base(property)
        {
            _direction = direction;
        }

        internal override bool IsSort
        {
            get { return true; }
        }

        internal override bool Descending
        {
            get { return _direction == SortOperator.DESC; }
        }
    }

    /// <summary>All the conditions and orderings of one query.</summary>
    public class FilterAggregator
    {
        public List<Filter> Filters { get; } = new List<Filter>();

        /// <summary>
        /// Keeps the items that pass every condition, then orders them by the sort filters.
        /// Items that tie keep their stored order (in the direction of the main sort).
        /// </summary>
        internal static List<TItem> Apply<TItem>(FilterAggregator aggregator, IEnumerable<TItem> items)
        {
            var filters = aggregator == null ? new List<Filter>() : aggregator.Filters.Where(f => f != null).ToList();
            var indexed = items
                .Where(item => filters.Where(f => !f.IsSort).All(f => f.Matches(item)))
                .Select((item, index) => new KeyValuePair<int, TItem>(index, item))
                .ToList();

            var sorts = filters.Where(f => f.IsSort).ToList();
            if (sorts.Count == 0)
            {
                return indexed.Select(pair => pair.Value).ToList();
            }

            IComparer comparer = Comparer.DefaultInvariant;
            var keyComparer = Comparer<object>.Create((a, b) => comparer.Compare(a, b));

            IOrderedEnumerable<KeyValuePair<int, TItem>> ordered = null;
            foreach (var sort in sorts)
            {
                Func<KeyValuePair<int, TItem>, object> key = pair => sort.ValueOf(pair.Value);
                if (ordered == null)
                {
                    ordered = sort.Descending ? indexed.OrderByDescending(key, keyComparer) : indexed.OrderBy(key, keyComparer);
                }
                else
                {
                    ordered = sort.Descending ? ordered.ThenByDescending(key, keyComparer) : ordered.ThenBy(key, keyComparer);
                }
            }

            ordered = sorts[0].Descending ? ordered.ThenByDescending(pair => pair.Key) : ordered.ThenBy(pair => pair.Key);
            return ordered.Select(pair => pair.Value).ToList();
        }
    }
}
