/*
 * Adds one nullable string column to a table when the migration is applied and drops it when it is
 * reverted. Up and Down use the same string-table keys, so they act on the same column.
 * BuildTargetModel describes the whole model as it stands after this step, and EF Core compares it
 * against later model changes. Every table, entity, property and annotation name is looked up from
 * Strings.StringTable by integer key, and the same key means the same name wherever it appears.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

namespace InteractDB.Migrations
{
	/// <summary>
	/// Ties the migration to the context type, and the Migration id sets where it falls in the
	/// ordered migration sequence, so the id must stay unique.
	/// </summary>
	[DbContext(typeof(Strings.InteractDbContext))]
	[Migration("20160511153816_ContactChangesetId")]
	public class ContactChangesetId : Migration
	{
		protected override void Up(MigrationBuilder migrationBuilder)
		{
			// By the positional order of AddColumn's parameters this passes nullable: true with no
			// default value and no fixed type or length. Existing rows therefore get null, and the
			// provider picks the column type for string.
			migrationBuilder.AddColumn<string>(Strings.StringTable.GetString(11285), Strings.StringTable.GetString(9623), null, default(bool?), default(int?), false, null, true, null, null, null);
		}

		protected override void Down(MigrationBuilder migrationBuilder)
		{
			// Must use the same column and table keys as Up. Reverting discards whatever data the
			// column holds.
			migrationBuilder.DropColumn(Strings.StringTable.GetString(11285), Strings.StringTable.GetString(9623), null);
		}

		protected override void BuildTargetModel(ModelBuilder modelBuilder)
		{
			// Model-level annotation stored as a key/value pair taken from the string table.
			modelBuilder.HasAnnotation(Strings.StringTable.GetString(10678), Strings.StringTable.GetString(10707));
			modelBuilder.Entity(Strings.StringTable.GetString(10738), delegate(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder b)
			{
				// The table and property keys here match the ones used in Up. The snapshot
				// therefore already includes the newly added string column at the property on the
				// next line but two.
				Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(b, Strings.StringTable.GetString(9623));
				b.Property<int>(Strings.StringTable.GetString(14748)).ValueGeneratedOnAdd();
				b.Property<bool>(Strings.StringTable.GetString(11204));
				b.Property<string>(Strings.StringTable.GetString(11285));
				b.Property<int?>(Strings.StringTable.GetString(9764));
				b.Property<bool>(Strings.StringTable.GetString(14767));
				b.Property<string>(Strings.StringTable.GetString(14784));
				b.Property<int?>(Strings.StringTable.GetString(9892));
				b.Property<string>(Strings.StringTable.GetString(14803));
				b.Property<string>(Strings.StringTable.GetString(14820));
				b.Property<string>(Strings.StringTable.GetString(14841));
				b.Property<string>(Strings.StringTable.GetString(14858));
				b.Property<string>(Strings.StringTable.GetString(11248));
				b.Property<string>(Strings.StringTable.GetString(14883));
				b.Property<string>(Strings.StringTable.GetString(14896));
				b.Property<string>(Strings.StringTable.GetString(14927));
				// The CLR type is int?, but IsRequired(true) makes the column non-nullable. This
				// is the foreign key that cascades on delete further down.
				b.Property<int?>(Strings.StringTable.GetString(9996)).IsRequired(true);
				b.Property<string>(Strings.StringTable.GetString(14948));
				b.HasKey(Strings.StringTable.GetString(14748));
				b.HasIndex(Strings.StringTable.GetString(9764));
				b.HasIndex(Strings.StringTable.GetString(9892));
				b.HasIndex(Strings.StringTable.GetString(9996));
			});
			// Each entity is declared here with its properties, key and indexes. Relationships are
			// added later in separate Entity calls on the same names, so every principal already
			// exists when it is referenced.
			modelBuilder.Entity(Strings.StringTable.GetString(10803), delegate(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder b)
			{
				Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(b, Strings.StringTable.GetString(9509));
				b.Property<int>(Strings.StringTable.GetString(14261)).ValueGeneratedOnAdd();
				b.Property<string>(Strings.StringTable.GetString(14961));
				b.Property<string>(Strings.StringTable.GetString(14988));
				b.HasKey(Strings.StringTable.GetString(14261));
			});
			modelBuilder.Entity(Strings.StringTable.GetString(10878), delegate(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder b)
			{
				Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(b, Strings.StringTable.GetString(9561));
				// There is no ValueGeneratedOnAdd because this key is also the foreign key of the
				// one-to-one relationship below, so its value comes from the principal row.
				b.Property<int>(Strings.StringTable.GetString(10120));
				b.Property<byte[]>(Strings.StringTable.GetString(15005));
				b.HasKey(Strings.StringTable.GetString(10120));
				// The key column also carries its own index.
				b.HasIndex(Strings.StringTable.GetString(10120));
			});
			modelBuilder.Entity(Strings.StringTable.GetString(10963), delegate(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder b)
			{
				Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(b, Strings.StringTable.GetString(9638));
				b.Property<int>(Strings.StringTable.GetString(10544)).ValueGeneratedOnAdd();
				b.Property<int?>(Strings.StringTable.GetString(10236));
				b.Property<bool>(Strings.StringTable.GetString(15016));
				b.Property<string>(Strings.StringTable.GetString(15045));
				b.Property<string>(Strings.StringTable.GetString(11219));
				b.Property<string>(Strings.StringTable.GetString(15056));
				// A non-nullable int with no generation, so callers must always supply a value.
				b.Property<int>(Strings.StringTable.GetString(15079));
				b.HasKey(Strings.StringTable.GetString(10544));
				b.HasIndex(Strings.StringTable.GetString(10236));
			});
			modelBuilder.Entity(Strings.StringTable.GetString(11050), delegate(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder b)
			{
				Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(b, Strings.StringTable.GetString(9534));
				b.Property<int>(Strings.StringTable.GetString(14442)).ValueGeneratedOnAdd();
				b.Property<string>(Strings.StringTable.GetString(15088)).IsRequired(true);
				b.Property<string>(Strings.StringTable.GetString(15109));
				b.Property<string>(Strings.StringTable.GetString(15144)).IsRequired(true);
				b.HasKey(Strings.StringTable.GetString(14442));
			});
			modelBuilder.Entity(Strings.StringTable.GetString(11127), delegate(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder b)
			{
				Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(b, Strings.StringTable.GetString(9596));
				b.Property<int>(Strings.StringTable.GetString(14674)).ValueGeneratedOnAdd();
				b.Property<bool>(Strings.StringTable.GetString(15161));
				b.Property<string>(Strings.StringTable.GetString(15202));
				b.Property<int>(Strings.StringTable.GetString(15213));
				b.Property<int?>(Strings.StringTable.GetString(10360)).IsRequired(true);
				b.Property<bool>(Strings.StringTable.GetString(15244));
				b.Property<string>(Strings.StringTable.GetString(15257));
				b.Property<bool>(Strings.StringTable.GetString(15278));
				b.HasKey(Strings.StringTable.GetString(14674));
				b.HasIndex(Strings.StringTable.GetString(10360));
			});
			modelBuilder.Entity(Strings.StringTable.GetString(10738), delegate(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder b)
			{
				// Optional relationships through nullable int columns, with no explicit OnDelete,
				// so EF Core's default delete behaviour for optional relationships applies.
				b.HasOne(Strings.StringTable.GetString(10963), null).WithMany(null).HasForeignKey(Strings.StringTable.GetString(9764));
				b.HasOne(Strings.StringTable.GetString(10803), null).WithMany(null).HasForeignKey(Strings.StringTable.GetString(9892));
				b.HasOne(Strings.StringTable.GetString(11127), null).WithMany(null).HasForeignKey(Strings.StringTable.GetString(9996)).OnDelete(DeleteBehavior.Cascade);
			});
			modelBuilder.Entity(Strings.StringTable.GetString(10878), delegate(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder b)
			{
				// One-to-one with a shared key: this entity's primary key is also its foreign key
				// to the principal.
				b.HasOne(Strings.StringTable.GetString(10803), null).WithOne(null).HasForeignKey(Strings.StringTable.GetString(10878), Strings.StringTable.GetString(10120));
			});
			modelBuilder.Entity(Strings.StringTable.GetString(10963), delegate(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder b)
			{
				// Points back at the entity that references this one through its own foreign key,
				// so the two tables refer to each other in both directions.
				b.HasOne(Strings.StringTable.GetString(10738), null).WithMany(null).HasForeignKey(Strings.StringTable.GetString(10236));
			});
			modelBuilder.Entity(Strings.StringTable.GetString(11127), delegate(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder b)
			{
				// Together with the cascade declared earlier, deleting a row in this principal
				// removes its dependents, and their dependents are removed in turn.
				b.HasOne(Strings.StringTable.GetString(11050), null).WithMany(null).HasForeignKey(Strings.StringTable.GetString(10360)).OnDelete(DeleteBehavior.Cascade);
			});
		}
	}
}
