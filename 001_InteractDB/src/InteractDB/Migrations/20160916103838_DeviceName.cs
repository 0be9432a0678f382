/*
 * Adds one nullable string column to an existing table, and removes it again when the migration is
 * rolled back. Every table, column, entity and annotation name comes from StringTable.GetString by
 * a numeric id, so the ids act as the schema's names. Up and Down must use the same ids.
 * BuildTargetModel rebuilds the whole model as it stands after this step. It declares each
 * entity's columns, key and indexes first, then goes back over four entities to wire their
 * relationships.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Strings;

namespace InteractDB.Migrations
{
    /// <summary>
    /// Entity Framework Core orders migrations by this id and records it in the history table when
    /// the migration is applied, so changing it makes the migration look unapplied.
    /// </summary>
    [DbContext(typeof(InteractDbContext))]
    [Migration("20160916103838_DeviceName")]
    public class DeviceName : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is nullable, so rows already in the table need no default and keep null.
            migrationBuilder.AddColumn<string>(
                name: StringTable.GetString(11516),
                table: StringTable.GetString(9596),
                nullable: true);
        }

        /// <summary>
        /// Reverses Up with the same two ids (11516 on table 9596), so an apply followed by a
        /// rollback leaves the schema unchanged.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(
                name: StringTable.GetString(11516),
                table: StringTable.GetString(9596));
        }

        /// <summary>
        /// Describes the model after Up has run. Id 11516 shows up here as a string property of the
        /// entity mapped to table 9596, which is the column Up added.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // Sets a model-wide annotation whose key and value both come from the string table.
            modelBuilder
                .HasAnnotation(StringTable.GetString(10678), StringTable.GetString(10707));

            // Only columns, key and indexes are declared in this first pass. The relationships for
            // this entity are added further down, once every entity it points to has been
            // declared.
            modelBuilder.Entity(StringTable.GetString(10738), b =>
                {
                    b.ToTable(StringTable.GetString(9623));

                    // The key is filled in by the database on insert.
                    b.Property<int>(StringTable.GetString(14748))
                        .ValueGeneratedOnAdd();

                    b.Property<bool>(StringTable.GetString(11204));

                    b.Property<string>(StringTable.GetString(11285));

                    b.Property<int?>(StringTable.GetString(9764));

                    b.Property<bool>(StringTable.GetString(14767));

                    b.Property<string>(StringTable.GetString(14784));

                    b.Property<int?>(StringTable.GetString(9892));

                    b.Property<string>(StringTable.GetString(14803));

                    b.Property<string>(StringTable.GetString(14820));

                    b.Property<string>(StringTable.GetString(14841));

                    b.Property<string>(StringTable.GetString(14858));

                    b.Property<string>(StringTable.GetString(11248));

                    b.Property<string>(StringTable.GetString(14883));

                    b.Property<string>(StringTable.GetString(14896));

                    b.Property<string>(StringTable.GetString(14927));

                    // Although the CLR type is int?, the column is required; it is the foreign key
                    // with cascade delete declared below.
                    b.Property<int?>(StringTable.GetString(9996))
                        .IsRequired();

                    b.Property<string>(StringTable.GetString(14948));

                    b.HasKey(StringTable.GetString(14748));

                    // Each of the three foreign key columns (9764, 9892, 9996) gets its own index.
                    b.HasIndex(StringTable.GetString(9764));

                    b.HasIndex(StringTable.GetString(9892));

                    b.HasIndex(StringTable.GetString(9996));
                });

            modelBuilder.Entity(StringTable.GetString(10803), b =>
                {
                    b.ToTable(StringTable.GetString(9509));

                    b.Property<int>(StringTable.GetString(14261))
                        .ValueGeneratedOnAdd();

                    b.Property<string>(StringTable.GetString(14961));

                    b.Property<string>(StringTable.GetString(14988));

                    b.HasKey(StringTable.GetString(14261));
                });

            modelBuilder.Entity(StringTable.GetString(10878), b =>
                {
                    b.ToTable(StringTable.GetString(9561));

                    // This key is not generated on add, because it also serves as the foreign key
                    // of a one-to-one link. Its value therefore has to match an existing row of
                    // entity 10803.
                    b.Property<int>(StringTable.GetString(10120));

                    b.Property<byte[]>(StringTable.GetString(15005));

                    b.HasKey(StringTable.GetString(10120));

                    // The key column 10120 is indexed here as well as being the primary key.
                    b.HasIndex(StringTable.GetString(10120));
                });

            modelBuilder.Entity(StringTable.GetString(10963), b =>
                {
                    b.ToTable(StringTable.GetString(9638));

                    // The key is filled in by the database on insert.
                    b.Property<int>(StringTable.GetString(10544))
                        .ValueGeneratedOnAdd();

                    b.Property<int?>(StringTable.GetString(10236));

                    b.Property<bool>(StringTable.GetString(15016));

                    b.Property<string>(StringTable.GetString(15045));

                    b.Property<string>(StringTable.GetString(11219));

                    b.Property<string>(StringTable.GetString(15056));

                    b.Property<string>(StringTable.GetString(11458));

                    b.Property<string>(StringTable.GetString(11499));

                    b.Property<int>(StringTable.GetString(15079));

                    b.HasKey(StringTable.GetString(10544));

                    b.HasIndex(StringTable.GetString(10236));
                });

            modelBuilder.Entity(StringTable.GetString(11050), b =>
                {
                    b.ToTable(StringTable.GetString(9534));

                    b.Property<int>(StringTable.GetString(14442))
                        .ValueGeneratedOnAdd();

                    // Two string properties of this entity (15088 and 15144) are required. The
                    // rest are optional.
                    b.Property<string>(StringTable.GetString(15088))
                        .IsRequired();

                    b.Property<string>(StringTable.GetString(15109));

                    b.Property<string>(StringTable.GetString(11308));

                    b.Property<bool?>(StringTable.GetString(11388));

                    b.Property<string>(StringTable.GetString(15144))
                        .IsRequired();

                    b.HasKey(StringTable.GetString(14442));
                });

            modelBuilder.Entity(StringTable.GetString(11127), b =>
                {
                    b.ToTable(StringTable.GetString(9596));

                    b.Property<int>(StringTable.GetString(14674))
                        .ValueGeneratedOnAdd();

                    b.Property<string>(StringTable.GetString(11516));

                    b.Property<string>(StringTable.GetString(15202));

                    // Three bool properties carry an annotation under the same key (15365), each
                    // with its own value.
                    b.Property<bool>(StringTable.GetString(15340))
                        .HasAnnotation(StringTable.GetString(15365), StringTable.GetString(15278));

                    b.Property<int>(StringTable.GetString(15213));

                    // Like 9996 above, this is a nullable CLR type made required; it is the
                    // foreign key to entity 11050.
                    b.Property<int?>(StringTable.GetString(10360))
                        .IsRequired();

                    b.Property<bool>(StringTable.GetString(15408))
                        .HasAnnotation(StringTable.GetString(15365), StringTable.GetString(15244));

                    b.Property<bool>(StringTable.GetString(11419));

                    b.Property<string>(StringTable.GetString(15257));

                    b.Property<bool>(StringTable.GetString(15437))
                        .HasAnnotation(StringTable.GetString(15365), StringTable.GetString(15161));

                    b.Property<bool>(StringTable.GetString(11359));

                    b.HasKey(StringTable.GetString(14674));

                    b.HasIndex(StringTable.GetString(10360));
                });

            // Second pass: the entities are opened again by the same ids to attach navigations,
            // now that all of them exist in the model.
            modelBuilder.Entity(StringTable.GetString(10738), b =>
                {
                    // Entity 10963 also points back to this entity through 10236, so the two
                    // reference each other by separate foreign keys.
                    b.HasOne(StringTable.GetString(10963))
                        .WithMany()
                        .HasForeignKey(StringTable.GetString(9764));

                    b.HasOne(StringTable.GetString(10803))
                        .WithMany()
                        .HasForeignKey(StringTable.GetString(9892));

                    // Deleting a row of 11127 deletes the rows here that point to it. The other
                    // two links here set no delete behaviour, so the provider default applies.
                    b.HasOne(StringTable.GetString(11127))
                        .WithMany()
                        .HasForeignKey(StringTable.GetString(9996))
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity(StringTable.GetString(10878), b =>
                {
                    // One-to-one: the dependent side is 10878 and its key 10120 doubles as the
                    // foreign key.
                    b.HasOne(StringTable.GetString(10803))
                        .WithOne()
                        .HasForeignKey(StringTable.GetString(10878), StringTable.GetString(10120));
                });

            modelBuilder.Entity(StringTable.GetString(10963), b =>
                {
                    b.HasOne(StringTable.GetString(10738))
                        .WithMany()
                        .HasForeignKey(StringTable.GetString(10236));
                });

            modelBuilder.Entity(StringTable.GetString(11127), b =>
                {
                    // Cascade delete here chains with the one above. Deleting a row of 11050
                    // deletes its 11127 rows, and those deletions in turn remove the 10738 rows
                    // that point to them.
                    b.HasOne(StringTable.GetString(11050))
                        .WithMany()
                        .HasForeignKey(StringTable.GetString(10360))
                        .OnDelete(DeleteBehavior.Cascade);
                });
        }
    }
}
