// Stand-in for SQLiteNetExtensions.Attributes (the SQLiteNetExtensions library): the relationship
// attributes the entities use. A relationship attribute derives from sqlite-net's IgnoreAttribute,
// so the property it marks is never a column; ReadOperations fills it on a WithChildren read.
using System;
using SQLite;

namespace SQLiteNetExtensions.Attributes
{
    [Flags]
    public enum CascadeOperation
    {
        None = 0,
        CascadeRead = 1
    }

    [AttributeUsage(AttributeTargets.Property)]
    public abstract class RelationshipAttribute : IgnoreAttribute
    {
        public CascadeOperation CascadeOperations { get; set; }
    }

    /// <summary>The property holds the one row whose primary key is this row's ForeignKey to its type.</summary>
    public class OneToOneAttribute : RelationshipAttribute
    {
    }

    /// <summary>The property holds the rows whose ForeignKey to this type equals this row's primary key.</summary>
    public class OneToManyAttribute : RelationshipAttribute
    {
    }

    /// <summary>The property holds the id of a row of ForeignType; it stays a column.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ForeignKeyAttribute : Attribute
    {
        public ForeignKeyAttribute(Type foreignType)
        {
            ForeignType = foreignType;
        }

        public Type ForeignType { get; }
    }
}
