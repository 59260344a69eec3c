/*
 * Entity Framework context that exposes authors through "dbConnectionString" and creates the
 * database only if it is missing.
 */
using System.Data.Entity;

namespace CRUD_CodeFirst
{
    public class AuthorContext:DbContext
    {
        public AuthorContext() : base("dbConnectionString")
        {
            Database.SetInitializer<AuthorContext>(new CreateDatabaseIfNotExists<AuthorContext>());
        }
        public DbSet<Author> Authors { get; set; }
    }
}
