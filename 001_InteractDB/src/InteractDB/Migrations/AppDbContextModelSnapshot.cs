/*
 * Rebuilds the last-migrated EF Core model so the migrations tooling can diff it against the live
 * model of InteractDbContext. Every entity, property, key, index, table, column and navigation
 * name comes from StringTable.GetString with a fixed integer, so the same integer always means the
 * same name. BuildModel first declares seven entity types with their scalar properties, keys,
 * indexes and tables. It then reopens four of them to add relationships. Those relationships refer
 * back to entity and property names declared earlier, so the declarations must stay in step with
 * them.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;

namespace Strings
{
    /// <summary>
    /// The attribute binds this snapshot to InteractDbContext, so migration commands for that
    /// context load it rather than a snapshot of another context.
    /// </summary>
    [DbContext(typeof(InteractDbContext))]
    internal class AppDbContextModelSnapshot : ModelSnapshot
    {
        /// <summary>
        /// EF Core calls this lazily when the snapshot's model is first requested; it only
        /// describes metadata and touches no database.
        /// </summary>
        protected override void BuildModel(ModelBuilder modelBuilder)
        {
            // A model-wide annotation whose key and value both come from the string table;
            // changing either makes the next migration diff see a changed model.
            modelBuilder
                .HasAnnotation(StringTable.GetString(10678), StringTable.GetString(11619));

            // The first entity, whose three nullable or plain int properties at 9764, 9892 and
            // 9996 are later reused as foreign keys.
            modelBuilder.Entity(StringTable.GetString(10738), b =>
                {
                    // ValueGeneratedOnAdd means the store supplies this key on insert, so new rows
                    // need no value set for it.
                    b.Property<int>(StringTable.GetString(14748))
                        .ValueGeneratedOnAdd();

                    b.Property<bool>(StringTable.GetString(11204));

                    b.Property<bool>(StringTable.GetString(11752));

                    b.Property<string>(StringTable.GetString(11285));

                    b.Property<int?>(StringTable.GetString(9764));

                    b.Property<bool>(StringTable.GetString(14767));

                    b.Property<string>(StringTable.GetString(14784));

                    b.Property<int?>(StringTable.GetString(9892));

                    b.Property<string>(StringTable.GetString(14803));

                    b.Property<string>(StringTable.GetString(14820));

                    b.Property<string>(StringTable.GetString(14841));

                    b.Property<bool>(StringTable.GetString(12104));

                    b.Property<string>(StringTable.GetString(14858));

                    b.Property<string>(StringTable.GetString(11248));

                    b.Property<bool>(StringTable.GetString(11997));

                    b.Property<string>(StringTable.GetString(14883));

                    b.Property<string>(StringTable.GetString(14896));

                    b.Property<string>(StringTable.GetString(14927));

                    b.Property<int>(StringTable.GetString(9996));

                    b.Property<string>(StringTable.GetString(14948));

                    b.Property<bool>(StringTable.GetString(11586));

                    // The primary key reuses lookup 14748, which must match the property declared
                    // above or the model fails to build.
                    b.HasKey(StringTable.GetString(14748));

                    // The three indexes sit on the columns that the relationship block further
                    // down declares as foreign keys.
                    b.HasIndex(StringTable.GetString(9764));

                    b.HasIndex(StringTable.GetString(9892));

                    b.HasIndex(StringTable.GetString(9996));

                    // Lookup 9623 also serves as a navigation name in the block for entity 10963,
                    // so the same string is used as both a table name and a navigation name.
                    b.ToTable(StringTable.GetString(9623));
                });

            modelBuilder.Entity(StringTable.GetString(10803), b =>
                {
                    b.Property<int>(StringTable.GetString(14261))
                        .ValueGeneratedOnAdd();

                    b.Property<string>(StringTable.GetString(14961));

                    b.Property<string>(StringTable.GetString(14988));

                    b.HasKey(StringTable.GetString(14261));

                    b.ToTable(StringTable.GetString(9509));
                });

            // This entity has no generated key; its int key 10120 doubles as the foreign key of a
            // one-to-one link set up later.
            modelBuilder.Entity(StringTable.GetString(10878), b =>
                {
                    b.Property<int>(StringTable.GetString(10120));

                    // A byte array property, mapped as a binary column.
                    b.Property<byte[]>(StringTable.GetString(15005));

                    // The key takes its value from the related row of entity 10803, which is why
                    // it has no ValueGeneratedOnAdd.
                    b.HasKey(StringTable.GetString(10120));

                    b.ToTable(StringTable.GetString(9561));
                });

            modelBuilder.Entity(StringTable.GetString(10963), b =>
                {
                    b.Property<int>(StringTable.GetString(10544))
                        .ValueGeneratedOnAdd();

                    b.Property<int>(StringTable.GetString(10236));

                    b.Property<bool>(StringTable.GetString(15016));

                    b.Property<string>(StringTable.GetString(15045));

                    b.Property<string>(StringTable.GetString(11219));

                    b.Property<string>(StringTable.GetString(15056));

                    b.Property<string>(StringTable.GetString(11458));

                    b.Property<string>(StringTable.GetString(11499));

                    b.Property<int>(StringTable.GetString(15079));

                    b.HasKey(StringTable.GetString(10544));

                    // The index backs the foreign key 10236 that the later relationship block
                    // points at entity 10738.
                    b.HasIndex(StringTable.GetString(10236));

                    b.ToTable(StringTable.GetString(9638));
                });

            modelBuilder.Entity(StringTable.GetString(11050), b =>
                {
                    b.Property<int>(StringTable.GetString(14442))
                        .ValueGeneratedOnAdd();

                    // HasColumnName maps this nullable bool property to a column whose name
                    // differs from the property name.
                    b.Property<bool?>(StringTable.GetString(15643))
                        .HasColumnName(StringTable.GetString(11388));

                    // IsRequired(true) makes the column non-nullable; string properties without it
                    // stay optional in the model.
                    b.Property<string>(StringTable.GetString(15088))
                        .IsRequired(true);

                    b.Property<string>(StringTable.GetString(15109));

                    b.Property<string>(StringTable.GetString(11308));

                    b.Property<bool>(StringTable.GetString(11693));
                    b.Property<bool>(StringTable.GetString(12055));
                    b.Property<bool>(StringTable.GetString(12014));
                    b.Property<bool>(StringTable.GetString(11537));
                    b.Property<bool>(StringTable.GetString(11840));

                    // A second required string, so inserts without a value for either of the two
                    // fail validation.
                    b.Property<string>(StringTable.GetString(15144))
                        .IsRequired(true);

                    b.HasKey(StringTable.GetString(14442));

                    b.ToTable(StringTable.GetString(9534));
                });

            modelBuilder.Entity(StringTable.GetString(11127), b =>
                {
                    b.Property<int>(StringTable.GetString(14674))
                        .ValueGeneratedOnAdd();

                    b.Property<string>(StringTable.GetString(11516));

                    b.Property<string>(StringTable.GetString(11650));

                    b.Property<string>(StringTable.GetString(15202));

                    // As in the other two HasColumnName cases below, the property name and the
                    // stored column name differ, so both lookups must stay paired.
                    b.Property<bool>(StringTable.GetString(15340))
                        .HasColumnName(StringTable.GetString(15278));

                    b.Property<int>(StringTable.GetString(15213));

                    b.Property<int>(StringTable.GetString(10360));

                    b.Property<bool>(StringTable.GetString(15408))
                        .HasColumnName(StringTable.GetString(15244));

                    b.Property<bool>(StringTable.GetString(11419));

                    b.Property<string>(StringTable.GetString(15257));

                    b.Property<bool>(StringTable.GetString(15437))
                        .HasColumnName(StringTable.GetString(15161));

                    b.Property<bool>(StringTable.GetString(11359));

                    b.HasKey(StringTable.GetString(14674));

                    // The index supports the foreign key to entity 11050 declared at the end.
                    b.HasIndex(StringTable.GetString(10360));

                    b.ToTable(StringTable.GetString(9596));
                });

            modelBuilder.Entity(StringTable.GetString(11924), b =>
                {
                    b.Property<string>(StringTable.GetString(15144));

                    b.Property<string>(StringTable.GetString(15694));

                    b.Property<string>(StringTable.GetString(15701))
                        .IsRequired(true);

                    // A composite key of two string columns: a row is unique only on the pair, and
                    // both must be non-null because they form the key.
                    b.HasKey(StringTable.GetString(15144), StringTable.GetString(15694));

                    b.ToTable(StringTable.GetString(11899));
                });

            // Calling Entity again with the same name reopens the builder declared above and adds
            // relationships to it rather than creating a second entity.
            modelBuilder.Entity(StringTable.GetString(10738), b =>
                {
                    // The foreign key 9764 is an int?, so this many-to-one link is optional and,
                    // lacking OnDelete, keeps EF Core's default delete behavior for optional
                    // relationships.
                    b.HasOne(StringTable.GetString(10963), StringTable.GetString(15498))
                        .WithMany()
                        .HasForeignKey(StringTable.GetString(9764));

                    b.HasOne(StringTable.GetString(10803), StringTable.GetString(15525))
                        .WithMany()
                        .HasForeignKey(StringTable.GetString(9892));

                    // Lookup 9996 is a plain int, so the link is required; deleting the principal
                    // row removes the dependent rows too.
                    b.HasOne(StringTable.GetString(11127), StringTable.GetString(15536))
                        .WithMany()
                        .HasForeignKey(StringTable.GetString(9996))
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity(StringTable.GetString(10878), b =>
                {
                    // WithOne plus a foreign key on the dependent's own key makes a one-to-one
                    // link that shares key values, and cascade deletes the dependent with its
                    // principal.
                    b.HasOne(StringTable.GetString(10803), StringTable.GetString(15549))
                        .WithOne(StringTable.GetString(15566))
                        .HasForeignKey(StringTable.GetString(10878), StringTable.GetString(10120))
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity(StringTable.GetString(10963), b =>
                {
                    // WithMany names a collection navigation on entity 10738, so that entity sees
                    // its related rows of entity 10963 as a collection.
                    b.HasOne(StringTable.GetString(10738), StringTable.GetString(9623))
                        .WithMany(StringTable.GetString(15587))
                        .HasForeignKey(StringTable.GetString(10236))
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity(StringTable.GetString(11127), b =>
                {
                    // Each row of entity 11127 must point to an existing row of entity 11050
                    // through the int key 10360, and is deleted along with it.
                    b.HasOne(StringTable.GetString(11050), StringTable.GetString(9534))
                        .WithMany()
                        .HasForeignKey(StringTable.GetString(10360))
                        .OnDelete(DeleteBehavior.Cascade);
                });
        }
    }
}
