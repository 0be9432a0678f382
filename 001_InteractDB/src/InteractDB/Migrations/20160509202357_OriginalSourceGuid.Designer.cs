using System;
using InteractDB;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Strings;

namespace InteractDB.Migrations
{
    [DbContext(typeof(InteractDbContext))]
    [Migration("20160509202357_OriginalSourceGuid")]
    partial class OriginalSourceGuid
    {
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            modelBuilder.HasAnnotation("ProductVersion", "1.0.0-rtm-21431");

            modelBuilder.Entity("InteractDB.DBProtein", b =>
                {
                    b.Property<int>("ProteinId")
                        .ValueGeneratedOnAdd();

                    b.Property<bool>("Decoy");

                    b.Property<int?>("DefaultGeneId");

                    b.Property<bool>("Destiny");

                    b.Property<string>("Description");

                    b.Property<string>("EntryName");

                    b.Property<int?>("FastaEssayId");

                    b.Property<string>("FilePath");

                    b.Property<string>("GeneName");

                    b.Property<string>("IPI_ID");

                    b.Property<string>("Name");

                    b.Property<string>("OriginalSourceGuid");

                    b.Property<int?>("ProteinGroupId")
                        .IsRequired();

                    b.Property<string>("Sequence");

                    b.Property<string>("Source");

                    b.Property<string>("TaxonomyName");

                    b.HasKey("ProteinId");

                    b.HasIndex("DefaultGeneId");

                    b.HasIndex("FastaEssayId");

                    b.HasIndex("ProteinGroupId");

                    b.ToTable("DBProtein");
                });

            modelBuilder.Entity("InteractDB.FastaEssay", b =>
                {
                    b.Property<int>("FastaEssayId")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("Family");

                    b.Property<string>("Version");

                    b.ToTable("FastaEssay");

                    b.HasKey("FastaEssayId");
                });

            modelBuilder.Entity(StringTable.GetString(10878), b =>
                {
                    b.Property<int>(StringTable.GetString(10120));

                    b.Property<byte[]>(StringTable.GetString(15005));

                    b.HasKey(StringTable.GetString(10120));

                    b.HasIndex(StringTable.GetString(10120));

                    b.ToTable(StringTable.GetString(9561));
                });

            modelBuilder.Entity("InteractDB.Gene", b =>
                {
                    b.Property<int>("GeneId")
                        .ValueGeneratedOnAdd();

                    b.Property<bool>("Destiny");

                    b.Property<int?>("ProteinId");

                    b.Property<string>("SourceGuid");

                    b.Property<string>(StringTable.GetString(11219));

                    b.Property<string>(StringTable.GetString(15056));

                    b.Property<int>(StringTable.GetString(15079));

                    b.HasKey("GeneId");

                    b.HasIndex("ProteinId");

                    b.ToTable(StringTable.GetString(9638));
                });

            modelBuilder.Entity("InteractDB.GeneProductTerm", b =>
                {
                    b.Property<int>("GeneId")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("Description")
                        .IsRequired();

                    b.Property<string>(StringTable.GetString(15109));

                    b.Property<string>("name")
                        .IsRequired();

                    b.HasKey("GeneId");

                    b.ToTable(StringTable.GetString(9534));
                });

            modelBuilder.Entity("InteractDB.ProteinGroup", b =>
                {
                    b.Property<int>("ProteinGroupId")
                        .ValueGeneratedOnAdd();

                    b.Property<bool>("Included");

                    b.Property<string>("Keys");

                    b.Property<int>("ProteinGroupUId");

                    b.Property<int?>("ProteinRepresentativeId")
                        .IsRequired();

                    b.Property<bool>(StringTable.GetString(15244));

                    b.Property<string>("members");

                    b.Property<bool>(StringTable.GetString(15278));

                    b.HasKey("ProteinGroupId");

                    b.HasIndex("ProteinRepresentativeId");

                    b.ToTable(StringTable.GetString(9596));
                });

            modelBuilder.Entity("InteractDB.DBProtein", b =>
                {
                    b.HasOne("InteractDB.Gene")
                        .WithMany()
                        .HasForeignKey("DefaultGeneId");

                    b.HasOne("InteractDB.FastaEssay")
                        .WithMany()
                        .HasForeignKey("FastaEssayId");

                    b.HasOne("InteractDB.ProteinGroup")
                        .WithMany()
                        .HasForeignKey("ProteinGroupId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity(StringTable.GetString(10878), b =>
                {
                    b.HasOne("InteractDB.FastaEssay")
                        .WithOne()
                        .HasForeignKey(StringTable.GetString(10878), StringTable.GetString(10120));
                });

            modelBuilder.Entity("InteractDB.Gene", b =>
                {
                    b.HasOne("InteractDB.DBProtein")
                        .WithMany()
                        .HasForeignKey("ProteinId");
                });

            modelBuilder.Entity("InteractDB.ProteinGroup", b =>
                {
                    b.HasOne("InteractDB.GeneProductTerm")
                        .WithMany()
                        .HasForeignKey("ProteinRepresentativeId")
                        .OnDelete(DeleteBehavior.Cascade);
                });
        }
    }
}
