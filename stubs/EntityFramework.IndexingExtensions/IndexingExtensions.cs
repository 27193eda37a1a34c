// Stand-in for the EntityFramework.IndexingExtensions package (not served by any registry here).
// Written from its callers: modelBuilder.Entity<T>().HasIndex("IX_NAME", [IndexOptions.Unique,] e => e.Property(x => x.col), ...).
// It puts EF6's own IndexAnnotation on each named column, in the order given.
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Infrastructure.Annotations;
using System.Data.Entity.ModelConfiguration;
using System.Data.Entity.ModelConfiguration.Configuration;

namespace System.Data.Entity
{
    [Flags]
    public enum IndexOptions
    {
        Nonclustered = 0,
        Unique = 1,
        Clustered = 2
    }

    public static class IndexingExtensions
    {
        public static EntityTypeConfiguration<T> HasIndex<T>(this EntityTypeConfiguration<T> entity, string indexName,
            params Func<EntityTypeConfiguration<T>, PrimitivePropertyConfiguration>[] properties) where T : class
        {
            return entity.HasIndex(indexName, IndexOptions.Nonclustered, properties);
        }

        public static EntityTypeConfiguration<T> HasIndex<T>(this EntityTypeConfiguration<T> entity, string indexName, IndexOptions options,
            params Func<EntityTypeConfiguration<T>, PrimitivePropertyConfiguration>[] properties) where T : class
        {
            for (int i = 0; i < properties.Length; i++)
            {
                var index = new IndexAttribute(indexName, i + 1)
                {
                    IsUnique = (options & IndexOptions.Unique) != 0,
                    IsClustered = (options & IndexOptions.Clustered) != 0
                };
                properties[i](entity).HasColumnAnnotation(IndexAnnotation.AnnotationName, new IndexAnnotation(index));
            }
            return entity;
        }
    }
}
