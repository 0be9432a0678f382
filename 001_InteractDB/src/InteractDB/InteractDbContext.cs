/*
 * An EF Core context over a SQLite file whose path is given to the constructor. Each entity maps
 * to a named table, and a contact's default number and image are foreign keys to rows in their own
 * tables. The callers shown run Database.Migrate before using it.
 */
using InteractDB.Data.Contacts;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;

namespace Strings
{
    /// <summary>
    /// The contacts database: a SQLite file whose schema the InteractDB migrations build.
    /// </summary>
    public class InteractDbContext : DbContext
    {
        private readonly string databasePath;

        public InteractDbContext(string databasePath)
        {
            this.databasePath = databasePath;
        }

        public DbSet<ServerSession> ServerSessions { get; set; }
        public DbSet<SourceAccount> SourceAccounts { get; set; }
        public DbSet<Contact> Contacts { get; set; }
        public DbSet<ContactPhoneNumber> ContactPhoneNumbers { get; set; }
        public DbSet<ContactImage> ContactImages { get; set; }
        public DbSet<ContactImageBytes> ContactImageBytes { get; set; }
        public DbSet<UserSetting> UserSettings { get; set; }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            // Building the connection string from the path escapes the path's characters as
            // needed.
            optionsBuilder.UseSqlite(new SqliteConnectionStringBuilder { DataSource = databasePath }.ToString());
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<ServerSession>().ToTable("ServerSession");
            modelBuilder.Entity<SourceAccount>().ToTable("SourceAccount");
            modelBuilder.Entity<Contact>().ToTable("Contact");
            // WithMany with no navigation means the number row holds no link back to the contact
            // that uses it as its default. The key is named by string, so it must match the column
            // that the migrations create.
            modelBuilder.Entity<Contact>().HasOne(c => c.DefaultNumber).WithMany().HasForeignKey("DefaultNumberContactPhoneNumberId");
            // The image is linked the same way, through a named foreign key column.
            modelBuilder.Entity<Contact>().HasOne(c => c.Image).WithMany().HasForeignKey("ImageContactImageId");
            modelBuilder.Entity<ContactPhoneNumber>().ToTable("ContactPhoneNumber");
            modelBuilder.Entity<ContactImage>().ToTable("ContactImage");
            modelBuilder.Entity<ContactImageBytes>().ToTable("ContactImageBytes");
            // The key is the pair of user name and setting key, so each user has at most one
            // setting per key; a second row with the same pair is rejected.
            modelBuilder.Entity<UserSetting>().ToTable("UserSettings").HasKey(s => new { s.UserName, s.Key });
        }
    }
}
