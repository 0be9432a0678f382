/*
 * Defines the initial EF Core schema migration for InteractDbContext. Up creates six tables with
 * their keys, indexes and foreign keys, Down removes them, and BuildTargetModel records the
 * resulting model snapshot that EF Core compares against when it generates later migrations. Many
 * table, column, key and index names are fetched at run time from StringTable.GetString, so the
 * same index must be used wherever a name recurs; for instance, the Contact column obtained from
 * index 9764 appears in its column definition, its index and the foreign key added last. Up
 * creates every principal table before its dependents, and Down drops them in reverse dependency
 * order.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Strings;

namespace InteractDB.Migrations
{
    /// <summary>
    /// The DbContext attribute binds this migration to InteractDbContext, and the Migration
    /// attribute supplies the id under which EF Core orders it and records it in the migrations
    /// history once applied.
    /// </summary>
    [DbContext(typeof(InteractDbContext))]
    [Migration("20160308141112_Initial")]
    public class Initial : Migration
    {
        /// <summary>
        /// Creates tables in dependency order. ContactImage and the ServerSessionId table have no
        /// foreign keys, the bytes table needs ContactImage, SourceAccount needs the session table,
        /// Contact needs ContactImage and SourceAccount, and ContactPhoneNumber needs Contact. The
        /// cycle between Contact and ContactPhoneNumber is broken by adding Contact's phone-number
        /// foreign key only after both tables exist.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Columns here and below take their stored names from the name argument, so anonymous
            // member names such as Text1 only serve the constraint lambdas and never reach the
            // database.
            migrationBuilder.CreateTable(
                name: "ContactImage",
                columns: table => new
                {
                    ContactImageId = table.Column<int>(nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Text1 = table.Column<string>(name: StringTable.GetString(14961), nullable: true),
                    Text2 = table.Column<string>(name: StringTable.GetString(14988), nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ContactImage", x => x.ContactImageId);
                });
            // The Sqlite:Autoincrement annotation makes SQLite assign ServerSessionId on insert,
            // as with the other annotated keys; the columns with nullable: false reject rows that
            // leave them null.
            migrationBuilder.CreateTable(
                name: StringTable.GetString(9534),
                columns: table => new
                {
                    ServerSessionId = table.Column<int>(nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Text1 = table.Column<string>(name: StringTable.GetString(15088), nullable: false),
                    Text2 = table.Column<string>(name: StringTable.GetString(15109), nullable: true),
                    Text3 = table.Column<string>(name: StringTable.GetString(15144), nullable: false)
                },
                constraints: table =>
                {
                    // The primary-key constraint name also comes from the string table; Down never
                    // refers to it because dropping the table removes the constraint with it.
                    table.PrimaryKey(StringTable.GetString(14080), x => x.ServerSessionId);
                });
            // ContactImageBytesId has no autoincrement because it is both the primary key and a
            // foreign key to ContactImage, so each row shares the id of its image and an image has
            // at most one bytes row.
            migrationBuilder.CreateTable(
                name: StringTable.GetString(9561),
                columns: table => new
                {
                    ContactImageBytesId = table.Column<int>(nullable: false),
                    Data = table.Column<byte[]>(name: StringTable.GetString(15005), nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey(StringTable.GetString(14113), x => x.ContactImageBytesId);
                    // Cascade means deleting a ContactImage row also deletes its bytes row, so the
                    // binary data never outlives the image that owns it.
                    table.ForeignKey(
                        name: StringTable.GetString(14154),
                        column: x => x.ContactImageBytesId,
                        principalTable: "ContactImage",
                        principalColumn: "ContactImageId",
                        onDelete: ReferentialAction.Cascade);
                });
            // ServerSessionServerSessionId is non-nullable, so every SourceAccount must point at
            // an existing row of the session table.
            migrationBuilder.CreateTable(
                name: "SourceAccount",
                columns: table => new
                {
                    SourceAccountId = table.Column<int>(nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Flag1 = table.Column<bool>(name: StringTable.GetString(15161), nullable: false),
                    Text1 = table.Column<string>(name: StringTable.GetString(15202), nullable: true),
                    Number1 = table.Column<int>(name: StringTable.GetString(15213), nullable: false),
                    ServerSessionServerSessionId = table.Column<int>(nullable: false),
                    Flag2 = table.Column<bool>(name: StringTable.GetString(15244), nullable: false),
                    Text2 = table.Column<string>(name: StringTable.GetString(15257), nullable: true),
                    Flag3 = table.Column<bool>(name: StringTable.GetString(15278), nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SourceAccount", x => x.SourceAccountId);
                    // This cascade chains with Contact's cascade on SourceSourceAccountId:
                    // deleting one session row deletes its SourceAccount rows and, in turn, their
                    // Contact rows, unless a Restrict foreign key on some dependent row blocks the
                    // delete.
                    table.ForeignKey(
                        name: StringTable.GetString(14323),
                        column: x => x.ServerSessionServerSessionId,
                        principalTable: StringTable.GetString(9534),
                        principalColumn: "ServerSessionId",
                        onDelete: ReferentialAction.Cascade);
                });
            // Contact is created before ContactPhoneNumber, so its nullable phone-number column is
            // declared here without a constraint; the constraint is added at the end of Up once
            // the target table exists.
            migrationBuilder.CreateTable(
                name: "Contact",
                columns: table => new
                {
                    ContactId = table.Column<int>(nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    PhoneNumberId = table.Column<int>(name: StringTable.GetString(9764), nullable: true),
                    Flag1 = table.Column<bool>(name: StringTable.GetString(14767), nullable: false),
                    Text1 = table.Column<string>(name: StringTable.GetString(14784), nullable: true),
                    ImageContactImageId = table.Column<int>(nullable: true),
                    Text2 = table.Column<string>(name: StringTable.GetString(14803), nullable: true),
                    Text3 = table.Column<string>(name: StringTable.GetString(14820), nullable: true),
                    Text4 = table.Column<string>(name: StringTable.GetString(14841), nullable: true),
                    Text5 = table.Column<string>(name: StringTable.GetString(14858), nullable: true),
                    Text6 = table.Column<string>(name: StringTable.GetString(14883), nullable: true),
                    Text7 = table.Column<string>(name: StringTable.GetString(14896), nullable: true),
                    Text8 = table.Column<string>(name: StringTable.GetString(14927), nullable: true),
                    SourceSourceAccountId = table.Column<int>(nullable: false),
                    Text9 = table.Column<string>(name: StringTable.GetString(14948), nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Contact", x => x.ContactId);
                    // With Restrict on this optional image link, a ContactImage still referenced
                    // by a contact cannot be deleted until ImageContactImageId is set to null or
                    // the contact is removed.
                    table.ForeignKey(
                        name: "FK_Contact_ContactImage_ImageContactImageId",
                        column: x => x.ImageContactImageId,
                        principalTable: "ContactImage",
                        principalColumn: "ContactImageId",
                        onDelete: ReferentialAction.Restrict);
                    // SourceSourceAccountId is required, so each contact belongs to exactly one
                    // SourceAccount and is deleted along with it.
                    table.ForeignKey(
                        name: "FK_Contact_SourceAccount_SourceSourceAccountId",
                        column: x => x.SourceSourceAccountId,
                        principalTable: "SourceAccount",
                        principalColumn: "SourceAccountId",
                        onDelete: ReferentialAction.Cascade);
                });
            // ContactContactId is nullable, so a phone number may exist without a contact, while
            // Type is a required integer column.
            migrationBuilder.CreateTable(
                name: "ContactPhoneNumber",
                columns: table => new
                {
                    ContactPhoneNumberId = table.Column<int>(nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ContactContactId = table.Column<int>(nullable: true),
                    Flag1 = table.Column<bool>(name: StringTable.GetString(15016), nullable: false),
                    Text1 = table.Column<string>(name: StringTable.GetString(15045), nullable: true),
                    Text2 = table.Column<string>(name: StringTable.GetString(15056), nullable: true),
                    Type = table.Column<int>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ContactPhoneNumber", x => x.ContactPhoneNumberId);
                    // Together with Contact's own phone-number key, this forms a two-way link
                    // between the tables, which is why Down must drop this constraint before it
                    // can drop Contact.
                    table.ForeignKey(
                        name: "FK_ContactPhoneNumber_Contact_ContactContactId",
                        column: x => x.ContactContactId,
                        principalTable: "Contact",
                        principalColumn: "ContactId",
                        onDelete: ReferentialAction.Restrict);
                });
            // Indexes are created after all tables so every named column exists, with one index
            // per foreign-key column; this one uses the same string-table column name as the
            // foreign key added at the end.
            migrationBuilder.CreateIndex(
                name: StringTable.GetString(9675),
                table: "Contact",
                column: StringTable.GetString(9764));
            migrationBuilder.CreateIndex(
                name: "IX_Contact_ImageContactImageId",
                table: "Contact",
                column: "ImageContactImageId");
            migrationBuilder.CreateIndex(
                name: "IX_Contact_SourceSourceAccountId",
                table: "Contact",
                column: "SourceSourceAccountId");
            // This index covers the bytes table's primary-key column, which is also its foreign
            // key, matching the HasIndex call in the snapshot.
            migrationBuilder.CreateIndex(
                name: StringTable.GetString(10039),
                table: StringTable.GetString(9561),
                column: "ContactImageBytesId");
            migrationBuilder.CreateIndex(
                name: "IX_ContactPhoneNumber_ContactContactId",
                table: "ContactPhoneNumber",
                column: "ContactContactId");
            migrationBuilder.CreateIndex(
                name: StringTable.GetString(10269),
                table: "SourceAccount",
                column: "ServerSessionServerSessionId");
            // Added only now because ContactPhoneNumber did not exist when Contact was created;
            // with Restrict, a phone number cannot be deleted while a contact still references it.
            migrationBuilder.AddForeignKey(
                name: StringTable.GetString(10417),
                table: "Contact",
                column: StringTable.GetString(9764),
                principalTable: "ContactPhoneNumber",
                principalColumn: "ContactPhoneNumberId",
                onDelete: ReferentialAction.Restrict);
        }
        
        /// <summary>
        /// Reverses Up by first removing the foreign key from ContactPhoneNumber to Contact, then
        /// dropping tables so that no dropped table is still referenced by one that remains.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropForeignKey(
                name: "FK_ContactPhoneNumber_Contact_ContactContactId",
                table: "ContactPhoneNumber");
            // The bytes table goes first because it references ContactImage.
            migrationBuilder.DropTable(
                name: StringTable.GetString(9561));
            // Contact is dropped before ContactPhoneNumber, ContactImage and SourceAccount, which
            // it references; its own phone-number constraint disappears with the table, so it
            // needs no separate DropForeignKey.
            migrationBuilder.DropTable(
                name: "Contact");
            migrationBuilder.DropTable(
                name: "ContactPhoneNumber");
            migrationBuilder.DropTable(
                name: "ContactImage");
            migrationBuilder.DropTable(
                name: "SourceAccount");
            // The session table comes last because SourceAccount, already dropped, was its only
            // dependent.
            migrationBuilder.DropTable(
                name: StringTable.GetString(9534));
        }
        
        /// <summary>
        /// Records the model as it stands after this migration. EF Core compares it with the
        /// current model when generating the next migration, so it must describe the same columns,
        /// keys and relationships that Up creates. All entities are declared first and
        /// relationships come in a second pass, so every entity named by HasOne already exists.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            modelBuilder
				.HasAnnotation("ProductVersion", StringTable.GetString(10707));
            // Entity types are addressed by name strings rather than CLR types, and the
            // relationship section below must reuse the same string-table index for the same
            // entity.
            modelBuilder.Entity(StringTable.GetString(10738), b =>
                {
                    b.ToTable("Contact");
                    b.Property<int>("ContactId")
                        .ValueGeneratedOnAdd();
                    b.Property<int?>(StringTable.GetString(9764));
                    b.Property<bool>(StringTable.GetString(14767));
                    b.Property<string>(StringTable.GetString(14784));
                    b.Property<int?>("ImageContactImageId");
                    b.Property<string>(StringTable.GetString(14803));
                    b.Property<string>(StringTable.GetString(14820));
                    b.Property<string>(StringTable.GetString(14841));
                    b.Property<string>(StringTable.GetString(14858));
                    b.Property<string>(StringTable.GetString(14883));
                    b.Property<string>(StringTable.GetString(14896));
                    b.Property<string>(StringTable.GetString(14927));
                    // Declared as int? with IsRequired, which maps to the non-nullable
                    // SourceSourceAccountId column created in Up.
                    b.Property<int?>("SourceSourceAccountId")
                        .IsRequired();
                    b.Property<string>(StringTable.GetString(14948));
                    b.HasKey("ContactId");
                    b.HasIndex(StringTable.GetString(9764));
                    b.HasIndex("ImageContactImageId");
                    b.HasIndex("SourceSourceAccountId");
                });
            modelBuilder.Entity(StringTable.GetString(10803), b =>
                {
                    b.ToTable("ContactImage");
                    b.Property<int>("ContactImageId")
                        .ValueGeneratedOnAdd();
                    b.Property<string>(StringTable.GetString(14961));
                    b.Property<string>(StringTable.GetString(14988));
                    b.HasKey("ContactImageId");
                });
            modelBuilder.Entity(StringTable.GetString(10878), b =>
                {
                    b.ToTable(StringTable.GetString(9561));
                    // There is no ValueGeneratedOnAdd here because the key comes from the owning
                    // ContactImage instead of being generated.
                    b.Property<int>("ContactImageBytesId");
                    b.Property<byte[]>(StringTable.GetString(15005));
                    b.HasKey("ContactImageBytesId");
                    b.HasIndex("ContactImageBytesId");
                });
            modelBuilder.Entity(StringTable.GetString(10963), b =>
                {
                    b.ToTable("ContactPhoneNumber");
                    b.Property<int>("ContactPhoneNumberId")
                        .ValueGeneratedOnAdd();
                    b.Property<int?>("ContactContactId");
                    b.Property<bool>(StringTable.GetString(15016));
                    b.Property<string>(StringTable.GetString(15045));
                    b.Property<string>(StringTable.GetString(15056));
                    b.Property<int>("Type");
                    b.HasKey("ContactPhoneNumberId");
                    b.HasIndex("ContactContactId");
                });
            modelBuilder.Entity(StringTable.GetString(11050), b =>
                {
                    b.ToTable(StringTable.GetString(9534));
                    b.Property<int>("ServerSessionId")
                        .ValueGeneratedOnAdd();
                    // IsRequired here and below matches nullable: false on the corresponding
                    // column in Up.
                    b.Property<string>(StringTable.GetString(15088))
                        .IsRequired();
                    b.Property<string>(StringTable.GetString(15109));
                    b.Property<string>(StringTable.GetString(15144))
                        .IsRequired();
                    b.HasKey("ServerSessionId");
                });
            modelBuilder.Entity(StringTable.GetString(11127), b =>
                {
                    b.ToTable("SourceAccount");
                    b.Property<int>("SourceAccountId")
                        .ValueGeneratedOnAdd();
                    b.Property<bool>(StringTable.GetString(15161));
                    b.Property<string>(StringTable.GetString(15202));
                    b.Property<int>(StringTable.GetString(15213));
                    b.Property<int?>("ServerSessionServerSessionId")
                        .IsRequired();
                    b.Property<bool>(StringTable.GetString(15244));
                    b.Property<string>(StringTable.GetString(15257));
                    b.Property<bool>(StringTable.GetString(15278));
                    b.HasKey("SourceAccountId");
                    b.HasIndex("ServerSessionServerSessionId");
                });
            // Contact has three many-to-one links. Only the SourceAccount link states Cascade,
            // matching the ReferentialAction used in Up, while the two optional links correspond
            // to Restrict there.
            modelBuilder.Entity(StringTable.GetString(10738), b =>
                {
                    b.HasOne(StringTable.GetString(10963))
                        .WithMany()
                        .HasForeignKey(StringTable.GetString(9764));
                    b.HasOne(StringTable.GetString(10803))
                        .WithMany()
                        .HasForeignKey("ImageContactImageId");
                    b.HasOne(StringTable.GetString(11127))
                        .WithMany()
                        .HasForeignKey("SourceSourceAccountId")
                        .OnDelete(DeleteBehavior.Cascade);
                });
            modelBuilder.Entity(StringTable.GetString(10878), b =>
                {
                    // WithOne, with the foreign key placed on the bytes entity, makes that entity
                    // the dependent side of a one-to-one link keyed by ContactImageBytesId.
                    // Because the key is a non-nullable int, the link is required and EF Core
                    // defaults it to cascade delete, matching Up.
                    b.HasOne(StringTable.GetString(10803))
                        .WithOne()
                        .HasForeignKey(StringTable.GetString(10878), "ContactImageBytesId");
                });
            modelBuilder.Entity(StringTable.GetString(10963), b =>
                {
                    // ContactContactId is int?, so this link is optional, matching the nullable
                    // column in Up.
                    b.HasOne(StringTable.GetString(10738))
                        .WithMany()
                        .HasForeignKey("ContactContactId");
                });
            modelBuilder.Entity(StringTable.GetString(11127), b =>
                {
                    // Cascade matches the ReferentialAction.Cascade on SourceAccount's foreign key
                    // in Up.
                    b.HasOne(StringTable.GetString(11050))
                        .WithMany()
                        .HasForeignKey("ServerSessionServerSessionId")
                        .OnDelete(DeleteBehavior.Cascade);
                });
        }
    }
}
