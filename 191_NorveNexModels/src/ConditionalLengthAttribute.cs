using System;

namespace NorveNex.Models
{
    // The database kinds a column length may be given for.
    public enum TargetDataSource
    {
        SqlServer,
        Sqlite,
        MySql,
        Postgresql
    }

    // The length a string column takes on one kind of database (the table models give one per kind).
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class ConditionalLengthAttribute : Attribute
    {
        public ConditionalLengthAttribute(TargetDataSource dataSource, int length)
        {
            DataSource = dataSource;
            Length = length;
        }

        public TargetDataSource DataSource { get; private set; }
        public int Length { get; private set; }
    }
}
