/*
 * Parses a semicolon-separated DMF text mesh file line by line into a MeshContent. It checks a
 * header, reads a material list, then reads one or more groups of vertices and triangulated faces,
 * unrolling each face into three vertices of the requested VertexType. LoadDmf keeps every parsed
 * group as its own MeshGroup, while LoadDmfSingleGroup appends all groups into one MeshGroup with
 * a single frame buffer. Both resolve material names through ZGLOBAL._TextureContMngr: they reuse
 * loaded content, build 64 by 64 colour textures for hex names, and load files from the mesh's
 * folder otherwise. A second texture set and UV set are built only when some material line carries
 * a second name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using FENREVIA.D3D.Core;
using Microsoft.Xna.Framework.Graphics;
using FENREVIA.Content.Texture;

namespace FENREVIA.Content.Mesh
{
    /// <summary>
    /// *.dmf file loader.
    /// </summary>
    static class DmfLoader
    {
        #region LoadDmf(...) : Load DeleD DMF 3rd version. TextureType 3

        /// <summary>
        /// Loads the file at ZP_FLPTH into ZP_MESH with one MeshGroup per parsed group. ZP_VTXTYP
        /// picks which of the five vertex lists is filled, copied and uploaded. ZP_MIRU and ZP_MIRV
        /// negate the U and V texture coordinates of every vertex. ZP_MIRX runs Helper.Graphics
        /// vertex reversal before indices are defined. The method returns true on every path that
        /// reaches its end, so malformed input is reported only by an exception thrown somewhere
        /// along the way.
        /// </summary>
        internal static Boolean LoadDmf(
            MeshContent ZP_MESH,
            String ZP_FLPTH,
            VertexType ZP_VTXTYP,
            Boolean ZP_MIRX,
            Boolean ZP_MIRU,
            Boolean ZP_MIRV)
        {
            String ZVUSERNAME = "";
            String ZVPROJECTNAME = "";
            Single ZVAMBIANCE = 0.0f;

            // ZVMATCOUNT comes from the material count line. ZVMATNUMICATOR counts the material
            // lines read so far, and reaching ZVMATCOUNT switches the parser to the group section.
            Int32 ZVMATCOUNT = 0;
            Int32 ZVMATNUMICATOR = 0;
            // Parallel per-material arrays, all sized to ZVMATCOUNT at the count line: stripped
            // diffuse names, stripped second names, and the texture content ids resolved for each
            // after parsing. An id entry stays 0 when its material is unused or its load fails.
            String[] ZVDIFFUSES = null;
            String[] ZVAMBIANCES = null;
            UInt32[] ZVDIFFUSDISTIS = null;
            UInt32[] ZVAMBIANCEDISTIS = null;

            // Start empty and are replaced at the count line. ZVDIFFUSEUSED is set for each
            // material that some face references, and only those materials have their textures
            // resolved.
            Boolean[] ZVDIFFUSEUSED = new Boolean[0];
            Boolean[] ZVAMBIUSED = new Boolean[0];

            // ZVMESHGROUPS is the group count the file declares. ZVLOADEDGROUPS counts the groups
            // actually parsed, which is fewer when the file ends or a short line follows a group,
            // and it sizes the output group array.
            Int32 ZVMESHGROUPS = 0;
            Int32 ZVLOADEDGROUPS = 0;

            Int32 ZVCURMESHGROUP = 0;
            Int32 ZVCURMESHFACE = 0;

            Int32 ZVCURMESHVERTEX = 0;

            // Sized at the group count line. Each DmfGroup holds one group's raw positions, faces,
            // bounds and unrolled vertex lists until the output buffers are built.
            DmfGroup[] ZVMESHGROUP = new DmfGroup[0];

            // Reassigned to a fresh TriFaceBuffer for every face, so each DmfFace keeps its own
            // triangle instance rather than sharing this one.
            TriFaceBuffer ZVTRIANGLE = new TriFaceBuffer();
            TriFaceBuffer ZVTRIANGLEAMBIANCE = new TriFaceBuffer();

            // Shared across faces and zeroed before each face, so vertex types that receive no
            // computed tangent or bitangent get zero vectors in those slots.
            Vector3 ZVTANGENT = Vector3.Zero;
            Vector3 ZVBITANGENT = Vector3.Zero;

            String ZVMATNAME = "";
            String ZVMATAMBIANCENAME = "";

            // Turns true as soon as any material line yields a second texture name and never turns
            // false again. From then on every group gets ambiance buffers, every face a second
            // triangle, and every output group a second frame buffer.
            Boolean ZVHASAMBMAT = false;

            // Scratch position of the next backslash while folder prefixes are stripped from
            // texture names.
            Int32 ZVMATID = -1;

            // ZVSTATE moves through a fixed order: FD header, FV version, SI scene info, TLC
            // material count, CTL one line per material, then GOC, where the rest of the file is
            // read in one pass.
            Int32 ZVRDLINE = 0; // Reader line
            String ZVSTATE = "FD"; // File descriptor
            String[] ZVSPLIT = null;

            #region 1ST: Preparing for loading
            // The whole file is read up front and addressed through ZVRDLINE. In the group
            // section, the nested reads compare ZVRDLINE with this array's length and throw an
            // end-of-file message instead of indexing past it.
            String[] ZVCONTENTLINES = Helper.IO.ReadAllTextLinesFromFile(ZP_FLPTH);
            String ZVLINE = "";
            Int32 ZVROWOFFSET = 0;
            #endregion

            // Each pass handles one line according to ZVSTATE and advances ZVRDLINE itself. The
            // group branch consumes all remaining group data and leaves with break, so the loop
            // ends on its condition only when the file runs out before the group section.
            while (ZVRDLINE < ZVCONTENTLINES.Length)
            {
                // Lines are trimmed before the state checks, so the header and count lines must
                // match exactly apart from surrounding whitespace.
                ZVLINE = ZVCONTENTLINES[ZVRDLINE].Trim();

                if (ZVLINE.Length < 0)
                {
                    ZVRDLINE++;
                    continue;
                }

                // --------------------------------------

                if (ZVSTATE == "FD")
                {
                    if (ZVLINE.Length < 0) throw new Exception("Dmf loader: Cannot read file descriptor");

                    // The first line must read exactly DeleD Map File; any other text, including
                    // an empty first line, throws.
                    if (ZVLINE == "DeleD Map File;")
                    {
                        ZVSTATE = "FV";
                        ZVRDLINE++;
                        continue;
                    }
                    else
                    {
                        throw new Exception("Dmf loader: Not a valid DMF file type");
                    }
                }

                    // File version 
                else if (ZVSTATE == "FV")
                {
                    if (ZVLINE.Length < 0) throw new Exception("Cannot read file version");

                    // The ninth character of the trimmed version line must be 1. A line shorter
                    // than nine characters makes Substring throw ArgumentOutOfRangeException
                    // instead of the version message.
                    if (ZVLINE.Substring(8, 1) == "1")
                    {
                        ZVSTATE = "SI";
                        ZVRDLINE++;
                        continue;
                    }
                    else
                    {
                        throw new Exception("Not valid DMF file version");
                    }

                }
                    // Scene info
                else if (ZVSTATE == "SI")
                {
                    if (ZVLINE.Length < 0) throw new Exception("Dmf loader: Cannot read scene info");

                    // The first three semicolon fields go into ZVUSERNAME, ZVPROJECTNAME and
                    // ZVAMBIANCE, the last through Helper.String.StrToFloat, and empty fields keep
                    // the defaults. This state always moves on to TLC after one line.
                    ZVSPLIT = ZVLINE.Split(';');
                    if (ZVSPLIT.Length >= 0)
                    {
                        if (ZVSPLIT[0].Length > 0)
                        {
                            ZVUSERNAME = ZVSPLIT[0];
                        }
                    }

                    if (ZVSPLIT.Length >= 1)
                    {
                        if (ZVSPLIT[1].Length > 0)
                        {
                            ZVPROJECTNAME = ZVSPLIT[1];
                        }
                    }

                    if (ZVSPLIT.Length >= 2)
                    {
                        if (ZVSPLIT[2].Length > 0)
                        {
                            ZVAMBIANCE = Helper.String.StrToFloat(ZVSPLIT[2]);
                        }
                    }

                    ZVSTATE = "TLC";
                    ZVRDLINE++;

                }
                    // Texture count
                else if (ZVSTATE == "TLC")
                {
                    if (ZVLINE.Length < 0) throw new Exception("Cannot read material count");

                    // The count is parsed with Helper.String.StrToInt, passing ';', and sizes all
                    // six per-material arrays together. Material indices read later from face rows
                    // must therefore lie between 0 and ZVMATCOUNT minus one.
                    ZVMATCOUNT = Helper.String.StrToInt(ZVLINE, ';');

                    // Prepare diffusemap types
                    ZVDIFFUSES = new String[ZVMATCOUNT];
                    ZVAMBIANCES = new String[ZVMATCOUNT];
                    ZVDIFFUSEUSED = new Boolean[ZVMATCOUNT];
                    ZVAMBIUSED = new Boolean[ZVMATCOUNT];
                    ZVDIFFUSDISTIS = new UInt32[ZVMATCOUNT];
                    ZVAMBIANCEDISTIS = new UInt32[ZVMATCOUNT];

                    ZVSTATE = "CTL";
                    ZVRDLINE++;

                }
                    // List all material info
                else if (ZVSTATE == "CTL")
                {
                    // NULL texture
                    ZVMATNAME = "SysText.png";

                    // An empty trimmed line keeps the name SysText.png. Any other line clears the
                    // name and takes it from the sixth semicolon field, so such a line needs at
                    // least six fields.
                    if (ZVLINE.Length >= 1)
                    {
                        ZVSPLIT = ZVLINE.Split(';');

                        ZVMATNAME = "";

                        if (ZVSPLIT.Length >= 0)
                            if (ZVSPLIT[5].Length > 0)
                            {
                                // Drops two characters from each end of the field, then the loop
                                // cuts everything up to each backslash. For a remaining a\b\c.png,
                                // the first pass leaves b\c.png and the second leaves c.png, and
                                // the loop stops when no backslash is left. A name without a
                                // backslash passes through unchanged because IndexOf returns -1
                                // and Substring then starts at 0.
                                ZVMATNAME = ZVSPLIT[5].Substring(2, ZVSPLIT[5].Length - 4);

                                while (true)
                                {
                                    ZVMATID = ZVMATNAME.IndexOf("\\");
                                    ZVMATNAME = ZVMATNAME.Substring(ZVMATID + 1, ZVMATNAME.Length - (ZVMATID + 1));

                                    ZVMATID = ZVMATNAME.IndexOf("\\");
                                    if (ZVMATID == -1)
                                    {
                                        break;
                                    }
                                }
                            }

                        ZVMATAMBIANCENAME = "";

                        // A second name is looked for only when the line has at least eight
                        // fields. With exactly eight fields and an empty last one, or nine fields
                        // and an empty last one, the field just before it equalling the literal
                        // 1,FFFFFFFF,3 means the line has no second texture.
                        if (ZVSPLIT.Length >= 8)
                        {
                            Boolean ZVPASS = true;

                            if (ZVSPLIT.Length == 8)
                            {
                                if (ZVSPLIT[7] == "")
                                {
                                    if (ZVSPLIT[6] == "1,FFFFFFFF,3")
                                    {
                                        ZVPASS = false;
                                    }
                                }
                            }

                            if (ZVSPLIT.Length == 9)
                            {
                                if (ZVSPLIT[8] == "")
                                {
                                    if (ZVSPLIT[7] == "1,FFFFFFFF,3")
                                    {
                                        ZVPASS = false;
                                    }
                                }
                            }

                            if (ZVPASS)
                            {
                                // Takes the field at index Math.Min(8, count - 2) and strips it
                                // like the diffuse name. Eight fields give index 6, nine give 7,
                                // and ten or more give 8.
                                ZVMATAMBIANCENAME = ZVSPLIT[Math.Min(8, ZVSPLIT.Length - 2)].Substring(2, ZVSPLIT[Math.Min(8, ZVSPLIT.Length - 2)].Length - 4);

                                while (true)
                                {
                                    ZVMATID = ZVMATAMBIANCENAME.IndexOf("\\");
                                    ZVMATAMBIANCENAME = ZVMATAMBIANCENAME.Substring(ZVMATID + 1, ZVMATAMBIANCENAME.Length - (ZVMATID + 1));

                                    ZVMATID = ZVMATAMBIANCENAME.IndexOf("\\");
                                    if (ZVMATID == -1)
                                    {
                                        break;
                                    }
                                }

                                // One material is enough to set this flag, and it then applies to
                                // every group and face parsed afterwards.
                                ZVHASAMBMAT = true;
                            }
                        }
                    }

                    // Names are stored by line order, which is the index face rows use. Usage
                    // flags start false and are set only by faces.
                    ZVDIFFUSES[ZVMATNUMICATOR] = ZVMATNAME;
                    ZVAMBIANCES[ZVMATNUMICATOR] = ZVMATAMBIANCENAME;
                    ZVDIFFUSEUSED[ZVMATNUMICATOR] = false;
                    ZVAMBIUSED[ZVMATNUMICATOR] = false;

                    ZVMATNUMICATOR++;

                    // After the last declared material the state becomes GOC, and the next loop
                    // pass treats the following line as the group count.
                    if (ZVMATNUMICATOR == ZVMATCOUNT)
                    {
                        ZVSTATE = "GOC";
                    }

                    ZVRDLINE++;
                }
                else
                {
                    // Group object count
                    if (ZVSTATE == "GOC")
                    {
                        if (ZVLINE.Length < 0) throw new Exception("Cannot read group objects count");

                        // The group count sizes ZVMESHGROUP. Each group gets a diffuse vertex
                        // holder for ZP_VTXTYP, plus an ambiance holder when ZVHASAMBMAT is set,
                        // which is final here because all material lines come earlier.
                        ZVMESHGROUPS = Helper.String.StrToInt(ZVLINE, ';');

                        ZVMESHGROUP = new DmfGroup[ZVMESHGROUPS];

                        // Init data holder
                        for (Int32 ZFOR1 = 0; ZFOR1 < ZVMESHGROUP.Length; ZFOR1++)
                        {
                            ZVMESHGROUP[ZFOR1] = new DmfGroup();

                            ZVMESHGROUP[ZFOR1].DiffuseBuffers = new DmfVertexBuffers(ZP_VTXTYP);

                            if (ZVHASAMBMAT)
                            {
                                ZVMESHGROUP[ZFOR1].AmbianceBuffers = new DmfVertexBuffers(ZP_VTXTYP);
                            }
                        }

                        // Moves past the count line and reads the first group's info line. Its
                        // first semicolon field becomes that group's name at the top of the group
                        // loop.
                        ZVRDLINE++;

                        // Read group info line
                        ZVLINE = ZVCONTENTLINES[ZVRDLINE].Trim();
                        if (ZVLINE.Length == 0) throw new Exception("Empty | Cannot read group info");

                        // Cheat this baby
                        if (ZVLINE == "2;")
                        {
                            // Indexing element 10 of a one-element array throws
                            // IndexOutOfRangeException, so a line reading exactly 2; stops the
                            // load at this point. The same pattern stands at the later count and
                            // row reads.
                            Int32[] ZFAKE = new Int32[1];
                            ZFAKE[10] = 0;
                        }
                    }

                    // Read mesh count
                    ZVCURMESHGROUP = 0;
                    ZVCURMESHGROUP = 0;
                    // Each pass reads one group: the name from the current line, a vertex count
                    // line, that many vertex rows, a face count line, and that many face rows.
                    // ZVLINE must already hold the group's info line on entry, which the GOC block
                    // or the end of the previous pass provides.
                    for (; ZVCURMESHGROUP < ZVMESHGROUP.Length; ZVCURMESHGROUP++)
                    {
                        ZVSPLIT = ZVLINE.Split(';');
                        ZVMESHGROUP[ZVCURMESHGROUP].Name = ZVSPLIT[0];

                        ZVRDLINE++;

                        if (ZVRDLINE >= ZVCONTENTLINES.Length) throw new Exception("EOF | Cannot read group vertices count");

                        // Read vertices count
                        ZVLINE = ZVCONTENTLINES[ZVRDLINE].Trim();
                        if (ZVLINE.Length == 0) throw new Exception("Empty | Cannot read group vertices count!");

                        // Cheat this mo
                        if (ZVLINE == "2;")
                        {
                            Int32[] ZFAKER = new Int32[1];
                            ZFAKER[10] = 0;
                        }

                        // The vertex count sizes the group's position array. Rows are stored in
                        // order, so face rows refer to a vertex by its zero-based position in this
                        // group's list.
                        ZVMESHGROUP[ZVCURMESHGROUP].VerticesCount = Helper.String.StrToInt(ZVLINE, ';');
                        ZVMESHGROUP[ZVCURMESHGROUP].Vertices = new Vector3[ZVMESHGROUP[ZVCURMESHGROUP].VerticesCount];

                        // Read vertices
                        ZVCURMESHVERTEX = 0;
                        ZVCURMESHVERTEX = 0;
                        for (; ZVCURMESHVERTEX < ZVMESHGROUP[ZVCURMESHGROUP].VerticesCount; ZVCURMESHVERTEX++)
                        {
                            ZVRDLINE++;

                            if (ZVRDLINE >= ZVCONTENTLINES.Length) throw new Exception("EOF | Cannot read group vertices row info");

                            // Vertex rows are trimmed only at the end, unlike the other lines.
                            // Their first three semicolon fields become X, Y and Z through
                            // Helper.String.StrToFloat.
                            ZVLINE = ZVCONTENTLINES[ZVRDLINE];

                            ZVLINE = ZVLINE.TrimEnd();

                            if (ZVLINE.Length == 0) throw new Exception("Empty | Cannot read group vertice row info!");

                            // Cheat
                            if (ZVLINE == "2;")
                            {
                                Int32[] ZFAKE = new Int32[1];
                                ZFAKE[10] = 0;
                            }

                            ZVSPLIT = ZVLINE.Split(';');

                            ZVMESHGROUP[ZVCURMESHGROUP].Vertices[ZVCURMESHVERTEX].X = Helper.String.StrToFloat(ZVSPLIT[0]);
                            ZVMESHGROUP[ZVCURMESHGROUP].Vertices[ZVCURMESHVERTEX].Y = Helper.String.StrToFloat(ZVSPLIT[1]);
                            ZVMESHGROUP[ZVCURMESHGROUP].Vertices[ZVCURMESHVERTEX].Z = Helper.String.StrToFloat(ZVSPLIT[2]);

                        }

                        ZVRDLINE++;

                        if (ZVRDLINE >= ZVCONTENTLINES.Length) throw new Exception("EOF | Cannot read group faces count");

                        // Face count
                        ZVLINE = ZVCONTENTLINES[ZVRDLINE].Trim();
                        if (ZVLINE.Length == 0) throw new Exception("Empty | Cannot read group faces count");

                        // Cheat
                        if (ZVLINE == "2;")
                        {
                            Int32[] ZFAKE = new Int32[1];
                            ZFAKE[10] = 0;
                        }

                        // The face count sizes Faces, and every entry receives its own DmfFace
                        // before any face row is read.
                        ZVMESHGROUP[ZVCURMESHGROUP].FacesCount = Helper.String.StrToInt(ZVLINE, ';');
                        ZVMESHGROUP[ZVCURMESHGROUP].Faces = new DmfFace[ZVMESHGROUP[ZVCURMESHGROUP].FacesCount];

                        for (Int32 ZFAC = 0; ZFAC < ZVMESHGROUP[ZVCURMESHGROUP].Faces.Length; ZFAC++)
                        {
                            ZVMESHGROUP[ZVCURMESHGROUP].Faces[ZFAC] = new DmfFace();
                        }

                        //------------ FACES -----------------
                        // Read faces
                        //-----------------------
                        switch (ZP_VTXTYP)
                        {
                            // Replaces the list of the chosen type, already built by the
                            // DmfVertexBuffers constructor, with a new empty one. The ambiance
                            // list is not replaced here.
                            case VertexType.PNT: ZVMESHGROUP[ZVCURMESHGROUP].DiffuseBuffers._VerticesPNT = new List<VertexPNT>(); break;
                            case VertexType.PNTT: ZVMESHGROUP[ZVCURMESHGROUP].DiffuseBuffers._VerticesPNTT = new List<VertexPNTT>(); break;
                            case VertexType.PNTTB: ZVMESHGROUP[ZVCURMESHGROUP].DiffuseBuffers._VerticesPNTTB = new List<VertexPNTTB>(); break;
                            case VertexType.PNTTWI: ZVMESHGROUP[ZVCURMESHGROUP].DiffuseBuffers._VerticesPNTTWI = new List<VertexPNTTWI>(); break;
                            case VertexType.PNTTBWI: ZVMESHGROUP[ZVCURMESHGROUP].DiffuseBuffers._VerticesPNTTBWI = new List<VertexPNTTBWI>(); break;
                        }

                        //-----------------------

                        ZVCURMESHFACE = 0;
                        Int32 ZVTMP1 = 0;
                        ZVCURMESHFACE = 0;
                        // Each face row holds, by semicolon field: vertex count, material index,
                        // three vertex indices, three U,V pairs at fields 5 to 10, and optionally
                        // a second set of pairs at fields 11 to 16. Every face appends three
                        // unrolled vertices to each list it fills, so a group with 4 faces ends
                        // with 12 vertices per list.
                        for (; ZVCURMESHFACE < ZVMESHGROUP[ZVCURMESHGROUP].FacesCount; ZVCURMESHFACE++)
                        {
                            ZVRDLINE++;

                            if (ZVRDLINE >= ZVCONTENTLINES.Length) throw new Exception("EOF | Cannot read group face row info");

                            ZVLINE = ZVCONTENTLINES[ZVRDLINE].Trim();

                            if (ZVLINE.Length == 0) throw new Exception("Empty | Cannot read faces row info");

                            // Cheat
                            if (ZVLINE == "2;")
                            {
                                Int32[] ZFAKE = new Int32[1];
                                ZFAKE[10] = 0;
                            }

                            ZVSPLIT = ZVLINE.Split(';');


                            // Field 1 is the material index. It is used for the name lookups and
                            // the usage flag before the triangle check below runs.
                            ZVMESHGROUP[ZVCURMESHGROUP].Faces[ZVCURMESHFACE].VertexCount = Helper.String.StrToInt(ZVSPLIT[0]);
                            ZVTMP1 = Helper.String.StrToInt(ZVSPLIT[1]);

                            ZVMESHGROUP[ZVCURMESHGROUP].Faces[ZVCURMESHFACE].DiffuseIndex = ZVTMP1;
                            // The face keeps the material's stripped name alongside its index.
                            ZVMESHGROUP[ZVCURMESHGROUP].Faces[ZVCURMESHFACE].DiffuseName = ZVDIFFUSES[ZVTMP1];

                            if (ZVHASAMBMAT)
                            {
                                ZVMESHGROUP[ZVCURMESHGROUP].Faces[ZVCURMESHFACE].AmbianceIndex = ZVTMP1;
                                ZVMESHGROUP[ZVCURMESHGROUP].Faces[ZVCURMESHFACE].AmbianceName = ZVAMBIANCES[ZVTMP1];
                            }

                            // Marks the material as used so that its textures are resolved once
                            // parsing ends.
                            ZVDIFFUSEUSED[ZVTMP1] = true;

                            // DiffuseIndex starts at -1, so the group's material comes from its
                            // first face only. Later faces keep their own index in DmfFace, but
                            // the output group uses the first one. The ambiance index always
                            // mirrors the diffuse index.
                            if (ZVMESHGROUP[ZVCURMESHGROUP].DiffuseIndex == -1)
                            {
                                ZVMESHGROUP[ZVCURMESHGROUP].DiffuseIndex = ZVTMP1;
                                ZVMESHGROUP[ZVCURMESHGROUP].DiffuseName = ZVDIFFUSES[ZVTMP1];

                                if (ZVHASAMBMAT)
                                {
                                    ZVMESHGROUP[ZVCURMESHGROUP].AmbianceIndex = ZVTMP1;
                                    ZVMESHGROUP[ZVCURMESHGROUP].AmbianceName = ZVAMBIANCES[ZVTMP1];
                                }
                            }

                            // Only triangles are accepted: field 0 must be the text 3 exactly, so
                            // a value written as 03 is rejected too.
                            if (ZVSPLIT[0] != "3") throw new Exception("Encounterted none triangulated vertice, Please triangulate it from DELED.");

                            // Vertex indices point into this group's own position array, so they
                            // are local to the group. An index at or beyond VerticesCount throws
                            // IndexOutOfRangeException.
                            Vector3 ZTMP2 = ZVMESHGROUP[ZVCURMESHGROUP].Vertices[Helper.String.StrToInt(ZVSPLIT[2])];
                            Vector3 ZTMP3 = ZVMESHGROUP[ZVCURMESHGROUP].Vertices[Helper.String.StrToInt(ZVSPLIT[3])];
                            Vector3 ZTMP4 = ZVMESHGROUP[ZVCURMESHGROUP].Vertices[Helper.String.StrToInt(ZVSPLIT[4])];

                            // Fill triangle data
                            ZVTRIANGLE = new TriFaceBuffer();

                            // Corner order P0, P1, P2 follows vertex index fields 2, 3 and 4. The
                            // vertex lists below keep the same order, which fixes the triangle
                            // winding.
                            ZVTRIANGLE.P0.Position = ZTMP2;
                            ZVTRIANGLE.P1.Position = ZTMP3;
                            ZVTRIANGLE.P2.Position = ZTMP4;

                            // One flat normal from Helper.Triangle.GetNormalDirectionOfTriangle is
                            // shared by all three corners, so neighbouring faces never blend
                            // normals.
                            Vector3 ZNORMAL = Helper.Triangle.GetNormalDirectionOfTriangle(ref ZTMP2, ref ZTMP3, ref ZTMP4);

                            ZVTRIANGLE.P0.Normal = ZNORMAL;
                            ZVTRIANGLE.P1.Normal = ZNORMAL;
                            ZVTRIANGLE.P2.Normal = ZNORMAL;

                            // Fields 5 to 10 are U and V for P0, P1 and P2 in that order. A row
                            // with fewer than 11 fields throws IndexOutOfRangeException here.
                            ZVTRIANGLE.P0.TextureUV.X = Helper.String.StrToFloat(ZVSPLIT[5]);
                            ZVTRIANGLE.P0.TextureUV.Y = Helper.String.StrToFloat(ZVSPLIT[6]);
                            ZVTRIANGLE.P1.TextureUV.X = Helper.String.StrToFloat(ZVSPLIT[7]);
                            ZVTRIANGLE.P1.TextureUV.Y = Helper.String.StrToFloat(ZVSPLIT[8]);
                            ZVTRIANGLE.P2.TextureUV.X = Helper.String.StrToFloat(ZVSPLIT[9]);
                            ZVTRIANGLE.P2.TextureUV.Y = Helper.String.StrToFloat(ZVSPLIT[10]);

                            // UV Transofrmation here
                            if (ZP_MIRU)
                            {
                                // ZP_MIRU negates each U, so a U of 0.25 becomes -0.25.
                                ZVTRIANGLE.P0.TextureUV.X = -ZVTRIANGLE.P0.TextureUV.X;
                                ZVTRIANGLE.P1.TextureUV.X = -ZVTRIANGLE.P1.TextureUV.X;
                                ZVTRIANGLE.P2.TextureUV.X = -ZVTRIANGLE.P2.TextureUV.X;
                            }

                            if (ZP_MIRV)
                            {
                                // ZP_MIRV negates each V the same way. Both flips happen before
                                // Calculate and before the vertices are appended, so the stored
                                // triangle and the vertex lists agree.
                                ZVTRIANGLE.P0.TextureUV.Y = -ZVTRIANGLE.P0.TextureUV.Y;
                                ZVTRIANGLE.P1.TextureUV.Y = -ZVTRIANGLE.P1.TextureUV.Y;
                                ZVTRIANGLE.P2.TextureUV.Y = -ZVTRIANGLE.P2.TextureUV.Y;
                            }

                            // Records the face's material index on the triangle.
                            ZVTRIANGLE.ZU000000147 = ZVTMP1;

                            // Save 
                            ZVTRIANGLE.Calculate();

                            // The triangle is kept on the face after Calculate has run on its
                            // final positions, normal and flipped UVs.
                            ZVMESHGROUP[ZVCURMESHGROUP].Faces[ZVCURMESHFACE].DiffuseTriangle = ZVTRIANGLE;
                            //------------ TANGENT BITANGENT ------------

                            ZVTANGENT.Z = ZVTANGENT.Y = ZVTANGENT.X = 0f;

                            // Only vertex types whose enum value is 6 or more get a tangent. It is
                            // the longer of N×Z and N×Y, normalized, with ties going to N×Y. For N
                            // = (0,0,1), N×Z is zero and N×Y is (-1,0,0), so the tangent is
                            // (-1,0,0).
                            if ((Int32)ZP_VTXTYP >= 6)
                            {
                                Vector3 ZVTGX = Vector3.Cross(ZNORMAL, new Vector3(0, 0, 1));
                                Vector3 ZVTGY = Vector3.Cross(ZNORMAL, new Vector3(0, 1, 0));
                                ZVTANGENT = ZVTGX.Length() > ZVTGY.Length() ? Vector3.Normalize(ZVTGX) : Vector3.Normalize(ZVTGY);
                            }

                            // A bitangent is filled only for PNTTB and PNTTBWI, as the normalized
                            // N×T. With N = (0,0,1) and T = (-1,0,0) this gives (0,-1,0).
                            ZVBITANGENT.Z = ZVBITANGENT.Y = ZVBITANGENT.X = 0f;

                            if (ZP_VTXTYP == VertexType.PNTTB || ZP_VTXTYP == VertexType.PNTTBWI)
                            {
                                ZVBITANGENT = Vector3.Normalize(Vector3.Cross(ZNORMAL, ZVTANGENT));
                            }

                            //------------------------------

                            // Add new vertices, to create new triangle
                            switch (ZP_VTXTYP)
                            {
                                //Pos, Nor, UV
                                case VertexType.PNT: ZVMESHGROUP[ZVCURMESHGROUP].DiffuseBuffers._VerticesPNT.Add(new VertexPNT(ZTMP2, ZNORMAL, ZVTRIANGLE.P0.TextureUV)); break;

                                //Pos, Nor, UV, Tan
                                case VertexType.PNTT: ZVMESHGROUP[ZVCURMESHGROUP].DiffuseBuffers._VerticesPNTT.Add(new VertexPNTT(ZTMP2, ZNORMAL, ZVTRIANGLE.P0.TextureUV, ZVTANGENT)); break;

                                //Pos, Nor, UV, Tan, BiTan
                                case VertexType.PNTTB: ZVMESHGROUP[ZVCURMESHGROUP].DiffuseBuffers._VerticesPNTTB.Add(new VertexPNTTB(ZTMP2, ZNORMAL, ZVTRIANGLE.P0.TextureUV, ZVTANGENT, ZVBITANGENT)); break;

                                // Pos, Nor, UV, Tan, BiTan, WIndices
                                case VertexType.PNTTBWI: ZVMESHGROUP[ZVCURMESHGROUP].DiffuseBuffers._VerticesPNTTBWI.Add(new VertexPNTTBWI(ZTMP2, ZNORMAL, ZVTRIANGLE.P0.TextureUV, ZVTANGENT, ZVBITANGENT, Vector3.Zero, Vector3.Zero)); break;
                                // The two trailing vectors of the WI types are Vector3.Zero. These
                                // three switches append P0, P1 and P2 in order, so each face adds
                                // one triangle-list triple to the list.
                                case VertexType.PNTTWI: ZVMESHGROUP[ZVCURMESHGROUP].DiffuseBuffers._VerticesPNTTWI.Add(new VertexPNTTWI(ZTMP2, ZNORMAL, ZVTRIANGLE.P0.TextureUV, ZVTANGENT, Vector3.Zero, Vector3.Zero)); break;
                            }

                            // Add new vertices, to create new triangle
                            switch (ZP_VTXTYP)
                            {
                                //Pos, Nor, UV
                                case VertexType.PNT: ZVMESHGROUP[ZVCURMESHGROUP].DiffuseBuffers._VerticesPNT.Add(new VertexPNT(ZTMP3, ZNORMAL, ZVTRIANGLE.P1.TextureUV)); break;

                                //Pos, Nor, UV, Tan
                                case VertexType.PNTT: ZVMESHGROUP[ZVCURMESHGROUP].DiffuseBuffers._VerticesPNTT.Add(new VertexPNTT(ZTMP3, ZNORMAL, ZVTRIANGLE.P1.TextureUV, ZVTANGENT)); break;

                                //Pos, Nor, UV, Tan, BiTan
                                case VertexType.PNTTB: ZVMESHGROUP[ZVCURMESHGROUP].DiffuseBuffers._VerticesPNTTB.Add(new VertexPNTTB(ZTMP3, ZNORMAL, ZVTRIANGLE.P1.TextureUV, ZVTANGENT, ZVBITANGENT)); break;

                                // Pos, Nor, UV, Tan, BiTan, WIndices
                                case VertexType.PNTTBWI: ZVMESHGROUP[ZVCURMESHGROUP].DiffuseBuffers._VerticesPNTTBWI.Add(new VertexPNTTBWI(ZTMP3, ZNORMAL, ZVTRIANGLE.P1.TextureUV, ZVTANGENT, ZVBITANGENT, Vector3.Zero, Vector3.Zero)); break;
                                case VertexType.PNTTWI: ZVMESHGROUP[ZVCURMESHGROUP].DiffuseBuffers._VerticesPNTTWI.Add(new VertexPNTTWI(ZTMP3, ZNORMAL, ZVTRIANGLE.P1.TextureUV, ZVTANGENT, Vector3.Zero, Vector3.Zero)); break;
                            }

                            // Add new vertices, to create new triangle
                            switch (ZP_VTXTYP)
                            {
                                //Pos, Nor, UV
                                case VertexType.PNT: ZVMESHGROUP[ZVCURMESHGROUP].DiffuseBuffers._VerticesPNT.Add(new VertexPNT(ZTMP4, ZNORMAL, ZVTRIANGLE.P2.TextureUV)); break;

                                //Pos, Nor, UV, Tan
                                case VertexType.PNTT: ZVMESHGROUP[ZVCURMESHGROUP].DiffuseBuffers._VerticesPNTT.Add(new VertexPNTT(ZTMP4, ZNORMAL, ZVTRIANGLE.P2.TextureUV, ZVTANGENT)); break;

                                //Pos, Nor, UV, Tan, BiTan
                                case VertexType.PNTTB: ZVMESHGROUP[ZVCURMESHGROUP].DiffuseBuffers._VerticesPNTTB.Add(new VertexPNTTB(ZTMP4, ZNORMAL, ZVTRIANGLE.P2.TextureUV, ZVTANGENT, ZVBITANGENT)); break;

                                // Pos, Nor, UV, Tan, BiTan, WIndices
                                case VertexType.PNTTBWI: ZVMESHGROUP[ZVCURMESHGROUP].DiffuseBuffers._VerticesPNTTBWI.Add(new VertexPNTTBWI(ZTMP4, ZNORMAL, ZVTRIANGLE.P2.TextureUV, ZVTANGENT, ZVBITANGENT, Vector3.Zero, Vector3.Zero)); break;
                                case VertexType.PNTTWI: ZVMESHGROUP[ZVCURMESHGROUP].DiffuseBuffers._VerticesPNTTWI.Add(new VertexPNTTWI(ZTMP4, ZNORMAL, ZVTRIANGLE.P2.TextureUV, ZVTANGENT, Vector3.Zero, Vector3.Zero)); break;
                            }


                            // The second triangle reuses the positions and the normal but reads
                            // its UVs from fields 11 to 16. Each field a shorter row lacks leaves
                            // that coordinate as the new TriFaceBuffer holds it, so an 11-field
                            // row gives a second triangle whose UVs this code never sets.
                            if (ZVHASAMBMAT)
                            {
                                // Fill triangle data
                                ZVTRIANGLEAMBIANCE = new TriFaceBuffer();

                                ZVTRIANGLEAMBIANCE.P0.Position = ZTMP2;
                                ZVTRIANGLEAMBIANCE.P1.Position = ZTMP3;
                                ZVTRIANGLEAMBIANCE.P2.Position = ZTMP4;

                                // Fill new triangle with same position as triangle
                                // ******* We may directly copied data here, its just same *********
                                ZVTRIANGLEAMBIANCE.P0.Normal = ZNORMAL;
                                ZVTRIANGLEAMBIANCE.P1.Normal = ZNORMAL;
                                ZVTRIANGLEAMBIANCE.P2.Normal = ZNORMAL;

                                if (ZVHASAMBMAT)
                                {
                                    if (ZVSPLIT.Length > 11) ZVTRIANGLEAMBIANCE.P0.TextureUV.X = Helper.String.StrToFloat(ZVSPLIT[11]);
                                    if (ZVSPLIT.Length > 12) ZVTRIANGLEAMBIANCE.P0.TextureUV.Y = Helper.String.StrToFloat(ZVSPLIT[12]);
                                    if (ZVSPLIT.Length > 13) ZVTRIANGLEAMBIANCE.P1.TextureUV.X = Helper.String.StrToFloat(ZVSPLIT[13]);
                                    if (ZVSPLIT.Length > 14) ZVTRIANGLEAMBIANCE.P1.TextureUV.Y = Helper.String.StrToFloat(ZVSPLIT[14]);
                                    if (ZVSPLIT.Length > 15) ZVTRIANGLEAMBIANCE.P2.TextureUV.X = Helper.String.StrToFloat(ZVSPLIT[15]);
                                    if (ZVSPLIT.Length > 16) ZVTRIANGLEAMBIANCE.P2.TextureUV.Y = Helper.String.StrToFloat(ZVSPLIT[16]);
                                }

                                // UV Transofrmation here
                                if (ZP_MIRU)
                                {
                                    // The same U and V negations as the first set are applied to
                                    // the second UVs.
                                    ZVTRIANGLEAMBIANCE.P0.TextureUV.X = -ZVTRIANGLEAMBIANCE.P0.TextureUV.X;
                                    ZVTRIANGLEAMBIANCE.P1.TextureUV.X = -ZVTRIANGLEAMBIANCE.P1.TextureUV.X;
                                    ZVTRIANGLEAMBIANCE.P2.TextureUV.X = -ZVTRIANGLEAMBIANCE.P2.TextureUV.X;
                                }

                                if (ZP_MIRV)
                                {
                                    ZVTRIANGLEAMBIANCE.P0.TextureUV.Y = -ZVTRIANGLEAMBIANCE.P0.TextureUV.Y;
                                    ZVTRIANGLEAMBIANCE.P1.TextureUV.Y = -ZVTRIANGLEAMBIANCE.P1.TextureUV.Y;
                                    ZVTRIANGLEAMBIANCE.P2.TextureUV.Y = -ZVTRIANGLEAMBIANCE.P2.TextureUV.Y;
                                }

                                // Save index of diffuse texture, which should be used for
                                // this *Faces*
                                ZVTRIANGLEAMBIANCE.ZU000000147 = ZVTMP1;

                                // Save as triangle
                                ZVMESHGROUP[ZVCURMESHGROUP].Faces[ZVCURMESHFACE].AmbianceTriangle = ZVTRIANGLEAMBIANCE;

                                //-------------

                                // Add new vertices, to create new triangle
                                switch (ZP_VTXTYP)
                                {
                                    //Pos, Nor, UV
                                    case VertexType.PNT: ZVMESHGROUP[ZVCURMESHGROUP].AmbianceBuffers._VerticesPNT.Add(new VertexPNT(ZTMP2, ZNORMAL, ZVTRIANGLEAMBIANCE.P0.TextureUV)); break;

                                    //Pos, Nor, UV, Tan
                                    case VertexType.PNTT: ZVMESHGROUP[ZVCURMESHGROUP].AmbianceBuffers._VerticesPNTT.Add(new VertexPNTT(ZTMP2, ZNORMAL, ZVTRIANGLEAMBIANCE.P0.TextureUV, ZNORMAL)); break;

                                    //Pos, Nor, UV, Tan, BiTan
                                    case VertexType.PNTTB: ZVMESHGROUP[ZVCURMESHGROUP].AmbianceBuffers._VerticesPNTTB.Add(new VertexPNTTB(ZTMP2, ZNORMAL, ZVTRIANGLEAMBIANCE.P0.TextureUV, ZNORMAL, -ZNORMAL)); break;

                                    // Pos, Nor, UV, Tan, BiTan, WIndices
                                    case VertexType.PNTTBWI: ZVMESHGROUP[ZVCURMESHGROUP].AmbianceBuffers._VerticesPNTTBWI.Add(new VertexPNTTBWI(ZTMP2, ZNORMAL, ZVTRIANGLEAMBIANCE.P0.TextureUV, ZNORMAL, -ZNORMAL, Vector3.Zero, Vector3.Zero)); break;
                                    // In the ambiance lists the tangent slot gets the face normal,
                                    // and the PNTTB and PNTTBWI bitangent slot gets the negated
                                    // normal, rather than ZVTANGENT and ZVBITANGENT as in the
                                    // diffuse lists.
                                    case VertexType.PNTTWI: ZVMESHGROUP[ZVCURMESHGROUP].AmbianceBuffers._VerticesPNTTWI.Add(new VertexPNTTWI(ZTMP2, ZNORMAL, ZVTRIANGLEAMBIANCE.P0.TextureUV, ZNORMAL, Vector3.Zero, Vector3.Zero)); break;
                                }

                                // Add new vertices, to create new triangle
                                switch (ZP_VTXTYP)
                                {
                                    //Pos, Nor, UV
                                    case VertexType.PNT: ZVMESHGROUP[ZVCURMESHGROUP].AmbianceBuffers._VerticesPNT.Add(new VertexPNT(ZTMP3, ZNORMAL, ZVTRIANGLEAMBIANCE.P1.TextureUV)); break;

                                    //Pos, Nor, UV, Tan
                                    case VertexType.PNTT: ZVMESHGROUP[ZVCURMESHGROUP].AmbianceBuffers._VerticesPNTT.Add(new VertexPNTT(ZTMP3, ZNORMAL, ZVTRIANGLEAMBIANCE.P1.TextureUV, ZNORMAL)); break;

                                    //Pos, Nor, UV, Tan, BiTan
                                    case VertexType.PNTTB: ZVMESHGROUP[ZVCURMESHGROUP].AmbianceBuffers._VerticesPNTTB.Add(new VertexPNTTB(ZTMP3, ZNORMAL, ZVTRIANGLEAMBIANCE.P1.TextureUV, ZNORMAL, -ZNORMAL)); break;

                                    // Pos, Nor, UV, Tan, BiTan, WIndices
                                    case VertexType.PNTTBWI: ZVMESHGROUP[ZVCURMESHGROUP].AmbianceBuffers._VerticesPNTTBWI.Add(new VertexPNTTBWI(ZTMP3, ZNORMAL, ZVTRIANGLEAMBIANCE.P1.TextureUV, ZNORMAL, -ZNORMAL, Vector3.Zero, Vector3.Zero)); break;
                                    case VertexType.PNTTWI: ZVMESHGROUP[ZVCURMESHGROUP].AmbianceBuffers._VerticesPNTTWI.Add(new VertexPNTTWI(ZTMP3, ZNORMAL, ZVTRIANGLEAMBIANCE.P1.TextureUV, ZNORMAL, Vector3.Zero, Vector3.Zero)); break;
                                }

                                // Add new vertices, to create new triangle
                                switch (ZP_VTXTYP)
                                {
                                    //Pos, Nor, UV
                                    case VertexType.PNT: ZVMESHGROUP[ZVCURMESHGROUP].AmbianceBuffers._VerticesPNT.Add(new VertexPNT(ZTMP4, ZNORMAL, ZVTRIANGLEAMBIANCE.P2.TextureUV)); break;

                                    //Pos, Nor, UV, Tan
                                    case VertexType.PNTT: ZVMESHGROUP[ZVCURMESHGROUP].AmbianceBuffers._VerticesPNTT.Add(new VertexPNTT(ZTMP4, ZNORMAL, ZVTRIANGLEAMBIANCE.P2.TextureUV, ZNORMAL)); break;

                                    //Pos, Nor, UV, Tan, BiTan
                                    case VertexType.PNTTB: ZVMESHGROUP[ZVCURMESHGROUP].AmbianceBuffers._VerticesPNTTB.Add(new VertexPNTTB(ZTMP4, ZNORMAL, ZVTRIANGLEAMBIANCE.P2.TextureUV, ZNORMAL, -ZNORMAL)); break;

                                    // Pos, Nor, UV, Tan, BiTan, WIndices
                                    case VertexType.PNTTBWI: ZVMESHGROUP[ZVCURMESHGROUP].AmbianceBuffers._VerticesPNTTBWI.Add(new VertexPNTTBWI(ZTMP4, ZNORMAL, ZVTRIANGLEAMBIANCE.P2.TextureUV, ZNORMAL, -ZNORMAL, Vector3.Zero, Vector3.Zero)); break;
                                    case VertexType.PNTTWI: ZVMESHGROUP[ZVCURMESHGROUP].AmbianceBuffers._VerticesPNTTWI.Add(new VertexPNTTWI(ZTMP4, ZNORMAL, ZVTRIANGLEAMBIANCE.P2.TextureUV, ZNORMAL, Vector3.Zero, Vector3.Zero)); break;
                                }

                            }

                            // Very first Calculated min max 
                            if (ZVCURMESHFACE == 0)
                            {
                                // Bounds start at the first face's first corner and are widened by
                                // all three corners of every face, so they cover only positions
                                // that faces use. A group with no faces keeps Min and Max at zero.
                                ZVMESHGROUP[ZVCURMESHGROUP].Min = ZTMP2;
                                ZVMESHGROUP[ZVCURMESHGROUP].Max = ZTMP2;
                            }
                            {
                                // Helper.MinMax.GetMinMaxFromVec takes a point and the current
                                // bounds and writes the widened bounds back into the same group
                                // fields through its out parameters.
                                Helper.MinMax.GetMinMaxFromVec(ZTMP2,
                                ZVMESHGROUP[ZVCURMESHGROUP].Min,
                                ZVMESHGROUP[ZVCURMESHGROUP].Max,
                                out ZVMESHGROUP[ZVCURMESHGROUP].Min,
                                out ZVMESHGROUP[ZVCURMESHGROUP].Max);

                                Helper.MinMax.GetMinMaxFromVec(ZTMP3,
                                ZVMESHGROUP[ZVCURMESHGROUP].Min,
                                ZVMESHGROUP[ZVCURMESHGROUP].Max,
                                out ZVMESHGROUP[ZVCURMESHGROUP].Min,
                                out ZVMESHGROUP[ZVCURMESHGROUP].Max);

                                Helper.MinMax.GetMinMaxFromVec(ZTMP4,
                                ZVMESHGROUP[ZVCURMESHGROUP].Min,
                                ZVMESHGROUP[ZVCURMESHGROUP].Max,
                                out ZVMESHGROUP[ZVCURMESHGROUP].Min,
                                out ZVMESHGROUP[ZVCURMESHGROUP].Max);
                            }
                        }

                        // A group counts as loaded only after all its faces are read. The next
                        // line then either ends the file and the loop, is empty and throws, is
                        // three characters or fewer such as 1; and ends group reading, or is the
                        // next group's info line for the next pass.
                        ZVLOADEDGROUPS++;
                        ZVRDLINE++;

                        if (ZVRDLINE >= ZVCONTENTLINES.Length) break;

                        ZVLINE = ZVCONTENTLINES[ZVRDLINE].Trim();

                        if (ZVLINE.Length == 0) throw new Exception("Empty | Cannot read group info");

                        if (ZVLINE.Length <= 3 || ZVLINE == "2;") break;

                        // Cheat this mo
                        if (ZVLINE == "2;")
                        {
                            Int32[] ZFAKE = new Int32[1];
                            ZFAKE[10] = 0;
                        }
                    }

                    // Leaves the outer line loop, so nothing after the group section is read.
                    break;
                }
            }

            // -------------- CREATE TEXTURE
            String ZVPATH = ZP_FLPTH;
            Int32 ZVFIRSTSPLCHR = 0;

            // Cuts the file path at its last backslash, or at its last slash when there is no
            // backslash. With neither, the index stays 0 and Remove(0) leaves an empty string.
            if (ZVPATH.Contains(@"\"))
                ZVFIRSTSPLCHR = ZVPATH.LastIndexOf(@"\");
            else if (ZVPATH.Contains("/"))
                ZVFIRSTSPLCHR = ZVPATH.LastIndexOf("/");


            ZVPATH = ZVPATH.Remove(ZVFIRSTSPLCHR);

            #region Load Textures

            // --------------------------------------

            // Translate texture id to real textuers
            TextureContent ZVDIFFUSE = null;
            String ZVNAME = "";
            UInt32 ZVDISTI = 0;
            // Resolves textures for used materials only. A name whose second character is F and
            // that has no dot is read as a hex colour; other names are files in the folder that
            // Helper.IO.GetFilePathFromURI returns for the mesh path. Existing content is reused
            // and otherwise loaded, and its ZU000000020 value becomes the material's id.
            for (Int32 ZFOR1 = 0; ZFOR1 < ZVDIFFUSES.Length; ZFOR1++)
            {
                if (ZVDIFFUSEUSED[ZFOR1])
                {
                    // HEX Texture
                    if (ZVDIFFUSES[ZFOR1].Substring(1, 1) == "F" && !ZVDIFFUSES[ZFOR1].Contains("."))
                    {
                        ZVDIFFUSE = null;
                        // Colour textures are keyed by the colour's ToString text, so two hex
                        // names that decode to the same colour share one 64 by 64 texture.
                        if (ZGLOBAL._TextureContMngr.GetContent(Helper.HEX.HexUtHexStrToColor(ZVDIFFUSES[ZFOR1]).ToString(), out ZVDISTI))
                        {
                            // Reused
                            ZVDIFFUSE = ZGLOBAL._TextureContMngr.GetContent(ZVDISTI);
                            ZVDIFFUSDISTIS[ZFOR1] = ZVDIFFUSE.ZU000000020;
                        }
                        else
                        {
                            // Load failures are swallowed and the id stays 0. The material step
                            // later looks that id up and assigns a texture only when the lookup
                            // returns non-null.
                            try
                            {
                                // its pass
                                ZVDIFFUSE = ZGLOBAL._TextureContMngr.Load(64, 64, Helper.HEX.HexUtHexStrToColor(ZVDIFFUSES[ZFOR1]));
                                ZVDIFFUSDISTIS[ZFOR1] = ZVDIFFUSE.ZU000000020;
                            }
                            catch
                            {
                            }
                        }
                    }
                    else
                    {
                        // The texture name is appended to the folder the helper returns, and that
                        // full string is also the key for reuse.
                        ZVNAME = Helper.IO.GetFilePathFromURI(ZP_FLPTH) + ZVDIFFUSES[ZFOR1];

                        ZVDIFFUSE = null;
                        if (ZGLOBAL._TextureContMngr.GetContent(ZVNAME, out ZVDISTI))
                        {
                            // Reused
                            ZVDIFFUSE = ZGLOBAL._TextureContMngr.GetContent(ZVDISTI);
                            ZVDIFFUSDISTIS[ZFOR1] = ZVDIFFUSE.ZU000000020;
                        }
                        else
                        {
                            try
                            {
                                // its pass
                                ZVDIFFUSE = ZGLOBAL._TextureContMngr.Load(ZVNAME, false);
                                ZVDIFFUSDISTIS[ZFOR1] = ZVDIFFUSE.ZU000000020;
                            }
                            catch
                            {
                            }
                        }
                    }


                    // A second texture is resolved only for used materials with a non-empty second
                    // name, by the same hex-or-file rule, and its id goes to ZVAMBIANCEDISTIS.
                    // ZVDIFFUSE serves here only as a scratch variable.
                    if (ZVAMBIANCES[ZFOR1] != "")
                    {
                        // HEX Texture
                        if (ZVAMBIANCES[ZFOR1].Substring(1, 1) == "F" && !ZVAMBIANCES[ZFOR1].Contains("."))
                        {
                            ZVDIFFUSE = null;
                            if (ZGLOBAL._TextureContMngr.GetContent(Helper.HEX.HexUtHexStrToColor(ZVAMBIANCES[ZFOR1]).ToString(), out ZVDISTI))
                            {
                                // Reused
                                ZVDIFFUSE = ZGLOBAL._TextureContMngr.GetContent(ZVDISTI);
                                ZVAMBIANCEDISTIS[ZFOR1] = ZVDIFFUSE.ZU000000020;
                            }
                            else
                            {
                                try
                                {
                                    // its pass
                                    ZVDIFFUSE = ZGLOBAL._TextureContMngr.Load(64, 64, Helper.HEX.HexUtHexStrToColor(ZVAMBIANCES[ZFOR1]));
                                    ZVAMBIANCEDISTIS[ZFOR1] = ZVDIFFUSE.ZU000000020;
                                }
                                catch
                                {
                                }
                            }

                        }
                        else
                        {

                            ZVNAME = Helper.IO.GetFilePathFromURI(ZP_FLPTH) + ZVAMBIANCES[ZFOR1];

                            ZVDIFFUSE = null;

                            if (ZGLOBAL._TextureContMngr.GetContent(ZVNAME, out ZVDISTI))
                            {
                                // Reused
                                ZVDIFFUSE = ZGLOBAL._TextureContMngr.GetContent(ZVDISTI);

                                ZVAMBIANCEDISTIS[ZFOR1] = ZVDIFFUSE.ZU000000020;
                            }
                            else
                            {
                                try
                                {
                                    // its pass

                                    ZVDIFFUSE = ZGLOBAL._TextureContMngr.Load(ZVNAME, false);
                                    ZVAMBIANCEDISTIS[ZFOR1] = ZVDIFFUSE.ZU000000020;
                                }
                                catch
                                {
                                }
                            }
                        }

                    }
                }
            }
            #endregion

            // Triangles and vertices are done, Now put them
            // into buffers respectively

            // Create Mesh groups
            ZP_MESH.meshGroups = new MeshGroup[ZVLOADEDGROUPS];

            // The output has one MeshGroup per loaded group, in file order, and groups that were
            // declared but never reached are left out.
            MeshGroup ZVME = null;

            MeshFrameBuffer ZVFRAMEB = null;
            MeshFrameBuffer ZVFRAMEBUV2 = null;

            // -----------------------------

            // For every group, fill its BUFFERS
            for (Int32 ZFOR1 = 0; ZFOR1 < ZVLOADEDGROUPS; ZFOR1++)
            {
                // Create Mesh
                ZP_MESH.meshGroups[ZFOR1] = new MeshGroup();

                // Transfer needed resource =||=
                ZP_MESH.meshGroups[ZFOR1]._uid = ZP_MESH.ZU000000020;
                // Each group carries the mesh's ZU000000020 as _uid and its own position in the
                // array as ZU000000047.
                ZP_MESH.meshGroups[ZFOR1].ZU000000047 = ZFOR1;

                ZVME = ZP_MESH.meshGroups[ZFOR1];

                // Fill identifications
                ZVME.name = ZVMESHGROUP[ZFOR1].Name;
                ZVME.ZU000000046 = ZVMESHGROUP[ZFOR1].DiffuseName;

                // Face and vertex counts come from the file, so the vertex count is the number of
                // positions, not the three-per-face unrolled count in the buffers. Both are added
                // to the mesh totals. Eight positions and 12 faces give counts 12 and 8, while the
                // buffer holds 36 vertices.
                ZVME.ZU000000043 = ZVMESHGROUP[ZFOR1].FacesCount;
                ZVME.ZU000000044 = ZVMESHGROUP[ZFOR1].VerticesCount;
                // ZU000000048 and _materialsCount are both 1, matching the single MeshMaterial
                // created further down.
                ZVME.ZU000000048 = 1;
                ZVME._materialsCount = 1;

                ZP_MESH.ZU000000044 += ZVME.ZU000000044;
                ZP_MESH.ZU000000043 += ZVME.ZU000000043;

                // Prepare mesh frame buffer, it should be about 1 index
                ZVME._frames = new MeshFrameBuffer[1];
                // Each group gets exactly one frame, and with second textures exactly one second
                // frame, and both receive the group's parse-time bounds.
                ZVME._frames[0] = new MeshFrameBuffer();

                if (ZVHASAMBMAT)
                {
                    ZVME.ZU000000052 = true;
                    ZVME.ZU000000051 = new MeshFrameBuffer[1];
                    ZVME.ZU000000051[0] = new MeshFrameBuffer();
                }

                // Fill the bounds
                ZVME._frames[0].ZU000000063.ZU000000005 = ZVMESHGROUP[ZFOR1].Min;
                ZVME._frames[0].ZU000000063.ZU000000006 = ZVMESHGROUP[ZFOR1].Max;

                if (ZVHASAMBMAT)
                {
                    ZVME.ZU000000051[0].ZU000000063.ZU000000005 = ZVMESHGROUP[ZFOR1].Min;
                    ZVME.ZU000000051[0].ZU000000063.ZU000000006 = ZVMESHGROUP[ZFOR1].Max;
                }

                // Get local framebuffer, Give it a nick
                ZVFRAMEB = ZVME._frames[0];

                // Fill mesh frame buffer
                ZVFRAMEB.ZU000000073 = ZP_VTXTYP;
                // The frame's vertex array is a copy of the group's list for ZP_VTXTYP. The lists
                // for other types are null and are never touched.
                ZVFRAMEB.ZU000000074 = new MeshVertices(ZP_VTXTYP, PrimitiveType.TriangleList);

                // Fill vertices with needed organizer
                switch (ZP_VTXTYP)
                {
                    case VertexType.PNT: ZVFRAMEB.ZU000000074._verticesPNT = new VertexPNT[ZVMESHGROUP[ZFOR1].DiffuseBuffers._VerticesPNT.Count];
                        ZVMESHGROUP[ZFOR1].DiffuseBuffers._VerticesPNT.CopyTo(ZVFRAMEB.ZU000000074._verticesPNT); break;

                    case VertexType.PNTT: ZVFRAMEB.ZU000000074._verticesPNTT = new VertexPNTT[ZVMESHGROUP[ZFOR1].DiffuseBuffers._VerticesPNTT.Count];
                        ZVMESHGROUP[ZFOR1].DiffuseBuffers._VerticesPNTT.CopyTo(ZVFRAMEB.ZU000000074._verticesPNTT); break;

                    case VertexType.PNTTB: ZVFRAMEB.ZU000000074._verticesPNTTB = new VertexPNTTB[ZVMESHGROUP[ZFOR1].DiffuseBuffers._VerticesPNTTB.Count];
                        ZVMESHGROUP[ZFOR1].DiffuseBuffers._VerticesPNTTB.CopyTo(ZVFRAMEB.ZU000000074._verticesPNTTB); break;

                    case VertexType.PNTTWI: ZVFRAMEB.ZU000000074._verticesPNTTWI = new VertexPNTTWI[ZVMESHGROUP[ZFOR1].DiffuseBuffers._VerticesPNTTWI.Count];
                        ZVMESHGROUP[ZFOR1].DiffuseBuffers._VerticesPNTTWI.CopyTo(ZVFRAMEB.ZU000000074._verticesPNTTWI); break;

                    case VertexType.PNTTBWI: ZVFRAMEB.ZU000000074._verticesPNTTBWI = new VertexPNTTBWI[ZVMESHGROUP[ZFOR1].DiffuseBuffers._VerticesPNTTBWI.Count];
                        ZVMESHGROUP[ZFOR1].DiffuseBuffers._VerticesPNTTBWI.CopyTo(ZVFRAMEB.ZU000000074._verticesPNTTBWI); break;
                }

                // Do this additional texturing
                if (ZVHASAMBMAT)
                {
                    // The second frame is filled the same way, copying from the ambiance list
                    // instead.
                    ZVFRAMEBUV2 = ZVME.ZU000000051[0];

                    // Fill mesh frame buffer
                    ZVFRAMEBUV2.ZU000000073 = ZP_VTXTYP;
                    ZVFRAMEBUV2.ZU000000074 = new MeshVertices(ZP_VTXTYP, PrimitiveType.TriangleList);

                    // Fill vertices with needed organizer
                    switch (ZP_VTXTYP)
                    {
                        case VertexType.PNT: ZVFRAMEBUV2.ZU000000074._verticesPNT = new VertexPNT[ZVMESHGROUP[ZFOR1].AmbianceBuffers._VerticesPNT.Count];
                            ZVMESHGROUP[ZFOR1].AmbianceBuffers._VerticesPNT.CopyTo(ZVFRAMEBUV2.ZU000000074._verticesPNT); break;

                        case VertexType.PNTT: ZVFRAMEBUV2.ZU000000074._verticesPNTT = new VertexPNTT[ZVMESHGROUP[ZFOR1].AmbianceBuffers._VerticesPNTT.Count];
                            ZVMESHGROUP[ZFOR1].AmbianceBuffers._VerticesPNTT.CopyTo(ZVFRAMEBUV2.ZU000000074._verticesPNTT); break;

                        case VertexType.PNTTB: ZVFRAMEBUV2.ZU000000074._verticesPNTTB = new VertexPNTTB[ZVMESHGROUP[ZFOR1].AmbianceBuffers._VerticesPNTTB.Count];
                            ZVMESHGROUP[ZFOR1].AmbianceBuffers._VerticesPNTTB.CopyTo(ZVFRAMEBUV2.ZU000000074._verticesPNTTB); break;

                        case VertexType.PNTTWI: ZVFRAMEBUV2.ZU000000074._verticesPNTTWI = new VertexPNTTWI[ZVMESHGROUP[ZFOR1].AmbianceBuffers._VerticesPNTTWI.Count];
                            ZVMESHGROUP[ZFOR1].AmbianceBuffers._VerticesPNTTWI.CopyTo(ZVFRAMEBUV2.ZU000000074._verticesPNTTWI); break;

                        case VertexType.PNTTBWI: ZVFRAMEBUV2.ZU000000074._verticesPNTTBWI = new VertexPNTTBWI[ZVMESHGROUP[ZFOR1].AmbianceBuffers._VerticesPNTTBWI.Count];
                            ZVMESHGROUP[ZFOR1].AmbianceBuffers._VerticesPNTTBWI.CopyTo(ZVFRAMEBUV2.ZU000000074._verticesPNTTBWI); break;
                    }
                }

                // Calculate normal orvertices depright on vertex type
                ZVFRAMEB.ZU000000074.CountAll();

                // Mirroring runs after CountAll and before DefineIndices and CreateVertexBuffer,
                // so indices and the uploaded buffer come from the reordered vertices. The helper
                // receives the mesh's whole group array.
                if (ZP_MIRX) // is mirror
                    Helper.Graphics.ReverseVertexOrder(ZP_MESH.meshGroups);

                // Create index ANYWAY
                ZVFRAMEB.DefineIndices();

                // Create vertex AND buffer
                ZVFRAMEB.CreateVertexBuffer();


                // Process buffer
                if (ZVHASAMBMAT)
                {
                    ZVFRAMEBUV2.ZU000000074.CountAll();

                    if (ZP_MIRX) // is mirror
                        Helper.Graphics.ReverseVertexOrderUV2(ZP_MESH.meshGroups);

                    // The second frame goes through the same CountAll, optional reversal, index
                    // and buffer steps.
                    ZVFRAMEBUV2.DefineIndices();
                    ZVFRAMEBUV2.CreateVertexBuffer();
                }

                // Prepare MESH material, default is 1
                ZVME.ZU000000056 = new MeshMaterial[1];
                // Each group gets one material. Its diffuse texture is found from the id of the
                // group's first-face material, and a null lookup leaves the texture unset.
                ZVME.ZU000000056[0] = new MeshMaterial();

                // Translate texture id to real textuers
                ZVDISTI = ZVDIFFUSDISTIS[ZVMESHGROUP[ZFOR1].DiffuseIndex];
                ZVDIFFUSE = ZGLOBAL._TextureContMngr.GetContent(ZVDISTI);

                if (ZVDIFFUSE != null)
                {
                    // Give it to MATERIAL, Use first as default
                    ZVME.ZU000000056[0].diffuseTextureContent = ZVDIFFUSE;
                }

                // Second texture(Ambient maps)
                if (ZVHASAMBMAT)
                {
                    // AmbianceIndex always equals DiffuseIndex, so both textures come from the
                    // same material line.
                    ZVDISTI = ZVAMBIANCEDISTIS[ZVMESHGROUP[ZFOR1].AmbianceIndex];
                    ZVDIFFUSE = ZGLOBAL._TextureContMngr.GetContent(ZVDISTI);

                    if (ZVDIFFUSE != null)
                    {
                        // Give it to MATERIAL, Use first as default
                        ZVME.ZU000000056[0].ambianceTextureContent = ZVDIFFUSE;
                    }
                }
            }

            // Its not animated, But for CODE's sake
            ZP_MESH.ZU000000116 = false;

            // Create joints
            ZP_MESH.meshJoints = new MeshJoint[1];
            // One joint and one animation key with an empty name and zero values are created even
            // though nothing is animated. The jointsCount set below matches them.
            ZP_MESH.meshJoints[0] = new MeshJoint();

            ZP_MESH.AnimationKeys = new MeshAnimationKey[1];
            ZP_MESH.AnimationKeys[0] = new MeshAnimationKey("", 0, 0, false, 0);

            // Calculated updated min max
            Vector3 ZMIN = ZVMESHGROUP[0].Min;
            Vector3 ZMAX = ZVMESHGROUP[0].Max;

            // The overall bounds start from the first group's bounds and merge every group's Min
            // and Max over all ZVMESHGROUP.Length entries. Reading index 0 requires at least one
            // declared group. Bounds (0,0,0)-(1,1,1) and (-2,0,0)-(0,3,0) merge to
            // (-2,0,0)-(1,3,1).
            for (Int32 ZFOR1 = 0; ZFOR1 < ZVMESHGROUP.Length; ZFOR1++)
            {
                Helper.MinMax.GetMinMaxFromVec(ZVMESHGROUP[ZFOR1].Min, ZMIN, ZMAX, out ZMIN, out ZMAX);
                Helper.MinMax.GetMinMaxFromVec(ZVMESHGROUP[ZFOR1].Max, ZMIN, ZMAX, out ZMIN, out ZMAX);
            }

            ZP_MESH.baseMinMax = new MinMax[1];
            // baseMinMax holds a single MinMax built from the merged bounds.
            ZP_MESH.baseMinMax[0] = new MinMax(ZMIN, ZMAX);

            // groupsCount equals the number of output groups built above.
            ZP_MESH.groupsCount = ZVLOADEDGROUPS;

            ZP_MESH.ZU000000116 = false;

            ZP_MESH.jointsCount = 1;
            // jointsCount and ZU000000048 are both 1, matching the one joint and the one animation
            // key.
            ZP_MESH.ZU000000048 = 1;

            return true;
        }
        #endregion

        #region LoadDmfSingleGroup(...) : Original Load DeleD DMF 3rd version
        /// <summary>
        /// Load Mesh file which is created from TPMOD mod 2
        /// </summary>
        internal static Boolean LoadDmfSingleGroup(MeshContent ZP_MESH, String ZP_FLPTH
            , VertexType ZP_VTXTYP, Boolean ZP_MIRX, Boolean ZP_MIRU, Boolean ZP_MIRV
            )
        {
            // LoadDmfSingleGroup parses the file with the same state order as LoadDmf, but merges
            // every loaded group into one MeshGroup. That group has one frame, one material taken
            // from group 0's first face, and summed counts. It returns true on every path that
            // reaches its end, and failures surface as exceptions.
            String ZVUSERNAME = "";
            String ZVPROJECTNAME = "";
            Single ZVAMBIANCE = 0;

            Int32 ZVMATCOUNT = 0;
            Int32 ZVMATNUMICATOR = 0;
            String[] ZVDIFFUSES = null;
            String[] ZVAMBIANCES = null;
            UInt32[] ZVDIFFUSDISTIS = null;
            UInt32[] ZVAMBIANCEDISTIS = null;

            Boolean[] ZVDIFFUSEUSED = new Boolean[0];
            Boolean[] ZVAMBIUSED = new Boolean[0];

            Int32 ZVMESHGROUPS = 0;
            Int32 ZVLOADEDGROUPS = 0;

            Int32 ZVCURMESHGROUP = 0;
            Int32 ZVCURMESHFACE = 0;

            Int32 ZVCURMESHVERTEX = 0;

            DmfGroup[] ZVMESHGROUP = new DmfGroup[0];

            TriFaceBuffer ZVTRIANGLE = new TriFaceBuffer();
            TriFaceBuffer ZVTRIANGLEAMBIANCE = new TriFaceBuffer();

            String ZVMATNAME = "";
            String ZVMATAMBIANCENAME = "";
            // Set by any material with a second name. It then enables second buffers, second
            // triangles and a second frame for everything parsed afterwards.
            Boolean ZVHASAMBMAT = false;
            Int32 ZVMATID = -1;

            // Load here and save lines as String()
            #region 1ST: Preparing for loading
            Int32 ZVRDLINE = 0; // Reader line
            // ZVSTATE runs FD, FV, SI, TLC, CTL and then GOC, where the group section is read in
            // one pass before the loop is left.
            String ZVSTATE = "FD"; // File descriptor
            String[] ZVSPLIT = null;
            #endregion

            #region 2ND: Reading
            // Every read indexes this array through ZVRDLINE, and the group section's nested reads
            // throw an end-of-file message instead of indexing past the end.
            String[] ZVCONTENTLINES = Helper.IO.ReadAllTextLinesFromFile(ZP_FLPTH); //'Read text lines
            String ZVLINE = "";
            Int32 ZVROWOFFSET = 0;

            while (ZVRDLINE < ZVCONTENTLINES.Length)
            {
                ZVLINE = ZVCONTENTLINES[ZVRDLINE].Trim();

                if (ZVLINE.Length < 0)
                {
                    ZVRDLINE += 1;
                    continue;
                }

                // --------------------------------------

                if (ZVSTATE == "FD")
                {
                    if (ZVLINE.Length < 0) throw new System.Exception("Dmf loader: Cannot read file descriptor");
                    if (ZVLINE == "DeleD Map File;")
                    {
                        ZVSTATE = "FV";
                        ZVRDLINE++;
                        continue;
                    }
                    else
                    {
                        throw new System.Exception("Dmf loader: Not a valid DMF file type");
                    }
                }

                // File version 
                else if (ZVSTATE == "FV")
                {
                    if (ZVLINE.Length < 0) throw new System.Exception("Cannot read file version");

                    // The ninth character of the trimmed version line must be 1, and a shorter
                    // line makes Substring throw.
                    if (ZVLINE.Substring(8, 1) == "1")
                    {
                        ZVSTATE = "SI";
                        ZVRDLINE += 1;
                        continue;
                    }
                    else
                    {
                        throw new System.Exception("Not valid DMF file version");
                    }
                }
                // Scene info
                else if (ZVSTATE == "SI")
                {
                    if (ZVLINE.Length < 0) throw new System.Exception("Dmf loader: Cannot read scene info");

                    // The first three semicolon fields fill the scene locals, and empty fields
                    // keep the defaults.
                    ZVSPLIT = ZVLINE.Split(';');
                    if (ZVSPLIT.Length >= 0)
                    {
                        if (ZVSPLIT[0].Length > 0)
                        {
                            ZVUSERNAME = ZVSPLIT[0];
                        }
                    }
                    if (ZVSPLIT.Length >= 1)
                    {
                        if (ZVSPLIT[1].Length > 0)
                        {
                            ZVPROJECTNAME = ZVSPLIT[1];
                        }
                    }
                    if (ZVSPLIT.Length >= 2)
                    {
                        if (ZVSPLIT[2].Length > 0)
                        {
                            ZVAMBIANCE = Helper.String.StrToFloat(ZVSPLIT[2]);
                        }
                    }

                    ZVSTATE = "TLC";
                    ZVRDLINE += 1;

                }
                // Texture count
                else if (ZVSTATE == "TLC")
                {
                    if (ZVLINE.Length < 0) throw new System.Exception("Cannot read material count");

                    // The count sizes all six per-material arrays, and face rows must use indices
                    // below it.
                    ZVMATCOUNT = Helper.String.StrToInt(ZVLINE, ';');

                    // Prepare diffusemap types
                    ZVDIFFUSES = new String[ZVMATCOUNT];
                    ZVAMBIANCES = new String[ZVMATCOUNT];
                    ZVDIFFUSEUSED = new Boolean[ZVMATCOUNT];
                    ZVAMBIUSED = new Boolean[ZVMATCOUNT];
                    ZVDIFFUSDISTIS = new UInt32[ZVMATCOUNT];
                    ZVAMBIANCEDISTIS = new UInt32[ZVMATCOUNT];

                    ZVSTATE = "CTL";
                    ZVRDLINE += 1;

                }

                // List all material info
                else if (ZVSTATE == "CTL")
                {
                    // NULL texture
                    ZVMATNAME = "SysText.png";

                    if (ZVLINE.Length >= 1)
                    {
                        ZVSPLIT = ZVLINE.Split(';');

                        ZVMATNAME = "";

                        if (ZVSPLIT.Length >= 0)
                            if (ZVSPLIT[5].Length > 0)
                            {
                                // Drops two characters from each end and then cuts at each
                                // backslash until none is left, so a\b\c.png becomes c.png.
                                ZVMATNAME = ZVSPLIT[5].Substring(2, ZVSPLIT[5].Length - 4);

                                while (true)
                                {
                                    ZVMATID = ZVMATNAME.IndexOf("\\");
                                    ZVMATNAME = ZVMATNAME.Substring(ZVMATID + 1, ZVMATNAME.Length - (ZVMATID + 1));

                                    ZVMATID = ZVMATNAME.IndexOf("\\");
                                    if (ZVMATID == -1)
                                    {
                                        break;
                                    }
                                }
                            }

                        ZVMATAMBIANCENAME = "";

                        if (ZVSPLIT.Length >= 8)
                        {
                            Boolean ZVPASS = true;

                            if (ZVSPLIT.Length == 8)
                            {
                                if (ZVSPLIT[7] == "")
                                {
                                    if (ZVSPLIT[6] == "1,FFFFFFFF,3")
                                    {
                                        ZVPASS = false;
                                    }
                                }
                            }

                            if (ZVSPLIT.Length == 9)
                            {
                                if (ZVSPLIT[8] == "")
                                {
                                    if (ZVSPLIT[7] == "1,FFFFFFFF,3")
                                    {
                                        ZVPASS = false;
                                    }
                                }
                            }

                            if (ZVPASS)
                            {
                                // The field at Math.Min(8, count - 2) supplies the second name:
                                // index 6 for eight fields, 7 for nine, 8 for ten or more.
                                ZVMATAMBIANCENAME = ZVSPLIT[Math.Min(8, ZVSPLIT.Length - 2)].Substring(2, ZVSPLIT[Math.Min(8, ZVSPLIT.Length - 2)].Length - 4);

                                while (true)
                                {
                                    ZVMATID = ZVMATAMBIANCENAME.IndexOf("\\");
                                    ZVMATAMBIANCENAME = ZVMATAMBIANCENAME.Substring(ZVMATID + 1, ZVMATAMBIANCENAME.Length - (ZVMATID + 1));

                                    ZVMATID = ZVMATAMBIANCENAME.IndexOf("\\");
                                    if (ZVMATID == -1)
                                    {
                                        break;
                                    }
                                }

                                ZVHASAMBMAT = true;
                            }
                        }
                    }
                    // Names are stored by line order, which is the index face rows use.
                    ZVDIFFUSES[ZVMATNUMICATOR] = ZVMATNAME;
                    ZVAMBIANCES[ZVMATNUMICATOR] = ZVMATAMBIANCENAME;
                    ZVDIFFUSEUSED[ZVMATNUMICATOR] = false;
                    ZVAMBIUSED[ZVMATNUMICATOR] = false;

                    ZVMATNUMICATOR++;

                    // After the last declared material the next line is treated as the group
                    // count.
                    if (ZVMATNUMICATOR == ZVMATCOUNT)
                    {
                        ZVSTATE = "GOC";
                    }

                    ZVRDLINE++;
                }
                else
                {
                    // Group object count
                    if (ZVSTATE == "GOC")
                    {
                        if (ZVLINE.Length < 0) throw new System.Exception("Cannot read group objects count");

                        ZVMESHGROUPS = Helper.String.StrToInt(ZVLINE, ';');

                        ZVMESHGROUP = new DmfGroup[ZVMESHGROUPS];

                        // Init data holder
                        for (Int32 ZFOR1 = 0; ZFOR1 < ZVMESHGROUP.Length; ZFOR1++)
                        {
                            ZVMESHGROUP[ZFOR1] = new DmfGroup();
                            // The ambiance holder is created only if some material already set
                            // ZVHASAMBMAT, and all material lines precede this point.
                            ZVMESHGROUP[ZFOR1].DiffuseBuffers = new DmfVertexBuffers(ZP_VTXTYP);
                            if (ZVHASAMBMAT)
                            {
                                ZVMESHGROUP[ZFOR1].AmbianceBuffers = new DmfVertexBuffers(ZP_VTXTYP);
                            }
                        }

                        ZVRDLINE++;

                        // Read group info line
                        ZVLINE = ZVCONTENTLINES[ZVRDLINE].Trim();
                        if (ZVLINE.Length == 0) throw new System.Exception("Empty | Cannot read group info");
                        // Unlike LoadDmf, a line of exactly 2; throws a plain Exception with a
                        // message here and at each later count and row read.
                        if (ZVLINE == "2;") throw new System.Exception("Cannot read group objects count");
                    }

                    // Read mesh count
                    ZVCURMESHGROUP = 0;
                    // Each pass reads one group's name, positions and faces. ZVLINE must hold the
                    // group's info line on entry.
                    for (; ZVCURMESHGROUP < ZVMESHGROUP.Length; ZVCURMESHGROUP++)
                    {
                        ZVSPLIT = ZVLINE.Split(';');
                        ZVMESHGROUP[ZVCURMESHGROUP].Name = ZVSPLIT[0];

                        ZVRDLINE++;

                        if (ZVRDLINE >= ZVCONTENTLINES.Length) throw new System.Exception("EOF | Cannot read group vertices count");

                        // Read vertices count
                        ZVLINE = ZVCONTENTLINES[ZVRDLINE].Trim();
                        if (ZVLINE.Length == 0) throw new System.Exception("Empty | Cannot read group vertices count!");
                        if (ZVLINE == "2;") throw new System.Exception("Empty 2; | Cannot read group vertices count!");

                        // The vertex count sizes the position array that face rows index into.
                        ZVMESHGROUP[ZVCURMESHGROUP].VerticesCount = Helper.String.StrToInt(ZVLINE, ';');
                        ZVMESHGROUP[ZVCURMESHGROUP].Vertices = new Vector3[ZVMESHGROUP[ZVCURMESHGROUP].VerticesCount];

                        // Read vertices
                        for (Int32 ZFOR1 = 0; ZFOR1 < ZVMESHGROUP[ZVCURMESHGROUP].VerticesCount; ZFOR1++)
                        {
                            ZVRDLINE++;

                            if (ZVRDLINE >= ZVCONTENTLINES.Length) throw new System.Exception("EOF | Cannot read group vertices row info");

                            ZVLINE = ZVCONTENTLINES[ZVRDLINE];

                            // Vertex rows are only trimmed at the end, and their first three
                            // fields are X, Y and Z.
                            ZVLINE = ZVLINE.TrimEnd();

                            if (ZVLINE.Length == 0) throw new System.Exception("Empty | Cannot read group vertice row info!");
                            if (ZVLINE == "2;") throw new System.Exception("Empty 2; | Cannot read group vertice row info!");

                            ZVSPLIT = ZVLINE.Split(';');

                            ZVMESHGROUP[ZVCURMESHGROUP].Vertices[ZFOR1].X = Helper.String.StrToFloat(ZVSPLIT[0]);
                            ZVMESHGROUP[ZVCURMESHGROUP].Vertices[ZFOR1].Y = Helper.String.StrToFloat(ZVSPLIT[1]);
                            ZVMESHGROUP[ZVCURMESHGROUP].Vertices[ZFOR1].Z = Helper.String.StrToFloat(ZVSPLIT[2]);
                        }
                        ZVRDLINE++;

                        if (ZVRDLINE >= ZVCONTENTLINES.Length) throw new System.Exception("EOF | Cannot read group faces count");

                        // Face count
                        ZVLINE = ZVCONTENTLINES[ZVRDLINE].Trim();
                        if (ZVLINE.Length == 0) throw new System.Exception("Empty | Cannot read group faces count");
                        if (ZVLINE == "2;") throw new System.Exception("Empty | Cannot read group faces count");

                        // The face count sizes Faces, and each entry receives a new DmfFace before
                        // the rows are read.
                        ZVMESHGROUP[ZVCURMESHGROUP].FacesCount = Helper.String.StrToInt(ZVLINE, ';');

                        // Read faces
                        ZVMESHGROUP[ZVCURMESHGROUP].Faces = new DmfFace[ZVMESHGROUP[ZVCURMESHGROUP].FacesCount];

                        for (Int32 ZFOR1 = 0; ZFOR1 < ZVMESHGROUP[ZVCURMESHGROUP].Faces.Length; ZFOR1++)
                        {
                            ZVMESHGROUP[ZVCURMESHGROUP].Faces[ZFOR1] = new DmfFace();
                        }

                        //------------
                        // Create data buffers
                        switch (ZP_VTXTYP)
                        {
                            // Replaces the constructor's list of the chosen type with a fresh
                            // empty one. The ambiance list is kept as constructed.
                            case VertexType.PNT: ZVMESHGROUP[ZVCURMESHGROUP].DiffuseBuffers._VerticesPNT = new List<VertexPNT>(); break;
                            case VertexType.PNTT: ZVMESHGROUP[ZVCURMESHGROUP].DiffuseBuffers._VerticesPNTT = new List<VertexPNTT>(); break;
                            case VertexType.PNTTB: ZVMESHGROUP[ZVCURMESHGROUP].DiffuseBuffers._VerticesPNTTB = new List<VertexPNTTB>(); break;
                            case VertexType.PNTTWI: ZVMESHGROUP[ZVCURMESHGROUP].DiffuseBuffers._VerticesPNTTWI = new List<VertexPNTTWI>(); break;
                            case VertexType.PNTTBWI: ZVMESHGROUP[ZVCURMESHGROUP].DiffuseBuffers._VerticesPNTTBWI = new List<VertexPNTTBWI>(); break;
                        }
                        //------------

                        Int32 ZVTMP1 = 0;
                        // Each row is vertex count, material index, three local vertex indices,
                        // three U,V pairs, then an optional second set of pairs. Each face adds
                        // three unrolled vertices.
                        for (Int32 ZFOR1 = 0; ZFOR1 < ZVMESHGROUP[ZVCURMESHGROUP].FacesCount; ZFOR1++)
                        {
                            ZVRDLINE++;

                            if (ZVRDLINE >= ZVCONTENTLINES.Length) throw new System.Exception("EOF | Cannot read group face row info");

                            ZVLINE = ZVCONTENTLINES[ZVRDLINE].Trim();

                            if (ZVLINE.Length == 0) throw new System.Exception("Empty 1 | Cannot read faces row info");
                            if (ZVLINE == "2;") throw new System.Exception("Empty 2 | Cannot read faces row info");

                            ZVSPLIT = ZVLINE.Split(';');


                            // Field 1 is the material index, used for name lookups and the usage
                            // flag before the triangle check.
                            ZVMESHGROUP[ZVCURMESHGROUP].Faces[ZFOR1].VertexCount = Helper.String.StrToInt(ZVSPLIT[0]);
                            ZVTMP1 = Helper.String.StrToInt(ZVSPLIT[1]);

                            ZVMESHGROUP[ZVCURMESHGROUP].Faces[ZFOR1].DiffuseIndex = ZVTMP1;
                            ZVMESHGROUP[ZVCURMESHGROUP].Faces[ZFOR1].DiffuseName = ZVDIFFUSES[ZVTMP1];

                            if (ZVHASAMBMAT)
                            {
                                ZVMESHGROUP[ZVCURMESHGROUP].Faces[ZFOR1].AmbianceIndex = ZVTMP1;
                                ZVMESHGROUP[ZVCURMESHGROUP].Faces[ZFOR1].AmbianceName = ZVAMBIANCES[ZVTMP1];
                            }
                            ZVDIFFUSEUSED[ZVTMP1] = true;

                            // Only the first face sets the group's material, because DiffuseIndex
                            // starts at -1.
                            if (ZVMESHGROUP[ZVCURMESHGROUP].DiffuseIndex == -1)
                            {
                                ZVMESHGROUP[ZVCURMESHGROUP].DiffuseIndex = ZVTMP1;
                                ZVMESHGROUP[ZVCURMESHGROUP].DiffuseName = ZVDIFFUSES[ZVTMP1];

                                if (ZVHASAMBMAT)
                                {
                                    ZVMESHGROUP[ZVCURMESHGROUP].AmbianceIndex = ZVTMP1;
                                    ZVMESHGROUP[ZVCURMESHGROUP].AmbianceName = ZVAMBIANCES[ZVTMP1];
                                }
                            }

                            // Field 0 must be the text 3 exactly, so only triangles load.
                            if (ZVSPLIT[0] != "3") throw new System.Exception("Encounterted none triangulated vertice, Please triangulate it from DELED.");

                            // Indices are local to the group's position array, and an out-of-range
                            // index throws IndexOutOfRangeException.
                            Vector3 ZTMP2 = ZVMESHGROUP[ZVCURMESHGROUP].Vertices[Helper.String.StrToInt(ZVSPLIT[2])];
                            Vector3 ZTMP3 = ZVMESHGROUP[ZVCURMESHGROUP].Vertices[Helper.String.StrToInt(ZVSPLIT[3])];
                            Vector3 ZTMP4 = ZVMESHGROUP[ZVCURMESHGROUP].Vertices[Helper.String.StrToInt(ZVSPLIT[4])];

                            // Fill triangle data
                            ZVTRIANGLE = new TriFaceBuffer();
                            ZVTRIANGLE.P0.Position = ZTMP2;
                            ZVTRIANGLE.P1.Position = ZTMP3;
                            ZVTRIANGLE.P2.Position = ZTMP4;

                            // One flat normal is shared by the three corners.
                            Vector3 ZNORMAL = Helper.Triangle.GetNormalDirectionOfTriangle(ref ZTMP2, ref ZTMP3, ref ZTMP4);
                            ZVTRIANGLE.P0.Normal = ZNORMAL;
                            ZVTRIANGLE.P1.Normal = ZNORMAL;
                            ZVTRIANGLE.P2.Normal = ZNORMAL;

                            // Fields 5 to 10 hold U and V for P0, P1 and P2, and a shorter row
                            // throws here.
                            ZVTRIANGLE.P0.TextureUV.X = Helper.String.StrToFloat(ZVSPLIT[5]);
                            ZVTRIANGLE.P0.TextureUV.Y = Helper.String.StrToFloat(ZVSPLIT[6]);
                            ZVTRIANGLE.P1.TextureUV.X = Helper.String.StrToFloat(ZVSPLIT[7]);
                            ZVTRIANGLE.P1.TextureUV.Y = Helper.String.StrToFloat(ZVSPLIT[8]);
                            ZVTRIANGLE.P2.TextureUV.X = Helper.String.StrToFloat(ZVSPLIT[9]);
                            ZVTRIANGLE.P2.TextureUV.Y = Helper.String.StrToFloat(ZVSPLIT[10]);

                            // UV Transofrmation here
                            if (ZP_MIRU)
                            {
                                // Negates U, and the V block below negates V, before Calculate and
                                // before the vertices are appended.
                                ZVTRIANGLE.P0.TextureUV.X = -ZVTRIANGLE.P0.TextureUV.X;
                                ZVTRIANGLE.P1.TextureUV.X = -ZVTRIANGLE.P1.TextureUV.X;
                                ZVTRIANGLE.P2.TextureUV.X = -ZVTRIANGLE.P2.TextureUV.X;
                            }

                            if (ZP_MIRV)
                            {
                                ZVTRIANGLE.P0.TextureUV.Y = -ZVTRIANGLE.P0.TextureUV.Y;
                                ZVTRIANGLE.P1.TextureUV.Y = -ZVTRIANGLE.P1.TextureUV.Y;
                                ZVTRIANGLE.P2.TextureUV.Y = -ZVTRIANGLE.P2.TextureUV.Y;
                            }

                            // Save 
                            ZVTRIANGLE.ZU000000147 = ZVTMP1; // so those vertice form triangle will be saved to framebuffer approp one
                            ZVTRIANGLE.Calculate();

                            ZVMESHGROUP[ZVCURMESHGROUP].Faces[ZFOR1].DiffuseTriangle = ZVTRIANGLE;
                            //------------ TANGENT BITANGENT ------------

                            Vector3 ZVTANGENT = Vector3.Zero;
                            Vector3 ZVBITANGENT = Vector3.Zero;

                            if ((Int32)ZP_VTXTYP >= 6)
                            {
                                Vector3 ZTANX = Vector3.Cross(ZNORMAL, new Vector3(0, 0, 1));
                                Vector3 ZTANY = Vector3.Cross(ZNORMAL, new Vector3(0, 1, 0));
                                ZVTANGENT = ZTANX.Length() > ZTANY.Length() ? Vector3.Normalize(ZTANX) : Vector3.Normalize(ZTANY);
                            }
                            if (ZP_VTXTYP == VertexType.PNTTB || ZP_VTXTYP == VertexType.PNTTBWI)
                            {
                                ZVBITANGENT = Vector3.Normalize(Vector3.Cross(ZNORMAL, ZVTANGENT));
                            }

                            //------------------------------

                            // Add new vertices, to create new triangle
                            switch (ZP_VTXTYP)
                            {
                                //Pos, Nor, UV
                                case VertexType.PNT: ZVMESHGROUP[ZVCURMESHGROUP].DiffuseBuffers._VerticesPNT.Add(new VertexPNT(ZTMP2, ZNORMAL, ZVTRIANGLE.P0.TextureUV)); break;

                                //Pos, Nor, UV, Tan
                                case VertexType.PNTT: ZVMESHGROUP[ZVCURMESHGROUP].DiffuseBuffers._VerticesPNTT.Add(new VertexPNTT(ZTMP2, ZNORMAL, ZVTRIANGLE.P0.TextureUV, ZNORMAL)); break;

                                //Pos, Nor, UV, Tan, BiTan
                                case VertexType.PNTTB: ZVMESHGROUP[ZVCURMESHGROUP].DiffuseBuffers._VerticesPNTTB.Add(new VertexPNTTB(ZTMP2, ZNORMAL, ZVTRIANGLE.P0.TextureUV, ZVTANGENT, ZVBITANGENT)); break;

                                // Pos, Nor, UV, Tan, BiTan, WIndices
                                case VertexType.PNTTBWI: ZVMESHGROUP[ZVCURMESHGROUP].DiffuseBuffers._VerticesPNTTBWI.Add(new VertexPNTTBWI(ZTMP2, ZNORMAL, ZVTRIANGLE.P0.TextureUV, ZVTANGENT, ZVBITANGENT, Vector3.Zero, Vector3.Zero)); break;
                                // Here the PNTT diffuse vertex gets the face normal in its tangent
                                // slot, while PNTTB, PNTTBWI and PNTTWI get ZVTANGENT.
                                case VertexType.PNTTWI: ZVMESHGROUP[ZVCURMESHGROUP].DiffuseBuffers._VerticesPNTTWI.Add(new VertexPNTTWI(ZTMP2, ZNORMAL, ZVTRIANGLE.P0.TextureUV, ZVTANGENT, Vector3.Zero, Vector3.Zero)); break;
                            }

                            // Add new vertices, to create new triangle
                            switch (ZP_VTXTYP)
                            {
                                //Pos, Nor, UV
                                case VertexType.PNT: ZVMESHGROUP[ZVCURMESHGROUP].DiffuseBuffers._VerticesPNT.Add(new VertexPNT(ZTMP3, ZNORMAL, ZVTRIANGLE.P1.TextureUV)); break;

                                //Pos, Nor, UV, Tan
                                case VertexType.PNTT: ZVMESHGROUP[ZVCURMESHGROUP].DiffuseBuffers._VerticesPNTT.Add(new VertexPNTT(ZTMP3, ZNORMAL, ZVTRIANGLE.P1.TextureUV, ZNORMAL)); break;

                                //Pos, Nor, UV, Tan, BiTan
                                case VertexType.PNTTB: ZVMESHGROUP[ZVCURMESHGROUP].DiffuseBuffers._VerticesPNTTB.Add(new VertexPNTTB(ZTMP3, ZNORMAL, ZVTRIANGLE.P1.TextureUV, ZVTANGENT, ZVBITANGENT)); break;

                                // Pos, Nor, UV, Tan, BiTan, WIndices
                                case VertexType.PNTTBWI: ZVMESHGROUP[ZVCURMESHGROUP].DiffuseBuffers._VerticesPNTTBWI.Add(new VertexPNTTBWI(ZTMP3, ZNORMAL, ZVTRIANGLE.P1.TextureUV, ZVTANGENT, ZVBITANGENT, Vector3.Zero, Vector3.Zero)); break;
                                case VertexType.PNTTWI: ZVMESHGROUP[ZVCURMESHGROUP].DiffuseBuffers._VerticesPNTTWI.Add(new VertexPNTTWI(ZTMP3, ZNORMAL, ZVTRIANGLE.P1.TextureUV, ZVTANGENT, Vector3.Zero, Vector3.Zero)); break;
                            }

                            // Add new vertices, to create new triangle
                            switch (ZP_VTXTYP)
                            {
                                //Pos, Nor, UV
                                case VertexType.PNT: ZVMESHGROUP[ZVCURMESHGROUP].DiffuseBuffers._VerticesPNT.Add(new VertexPNT(ZTMP4, ZNORMAL, ZVTRIANGLE.P2.TextureUV)); break;

                                //Pos, Nor, UV, Tan
                                case VertexType.PNTT: ZVMESHGROUP[ZVCURMESHGROUP].DiffuseBuffers._VerticesPNTT.Add(new VertexPNTT(ZTMP4, ZNORMAL, ZVTRIANGLE.P2.TextureUV, ZNORMAL)); break;

                                //Pos, Nor, UV, Tan, BiTan
                                case VertexType.PNTTB: ZVMESHGROUP[ZVCURMESHGROUP].DiffuseBuffers._VerticesPNTTB.Add(new VertexPNTTB(ZTMP4, ZNORMAL, ZVTRIANGLE.P2.TextureUV, ZVTANGENT, ZVBITANGENT)); break;

                                // Pos, Nor, UV, Tan, BiTan, WIndices
                                case VertexType.PNTTBWI: ZVMESHGROUP[ZVCURMESHGROUP].DiffuseBuffers._VerticesPNTTBWI.Add(new VertexPNTTBWI(ZTMP4, ZNORMAL, ZVTRIANGLE.P2.TextureUV, ZVTANGENT, ZVBITANGENT, Vector3.Zero, Vector3.Zero)); break;
                                case VertexType.PNTTWI: ZVMESHGROUP[ZVCURMESHGROUP].DiffuseBuffers._VerticesPNTTWI.Add(new VertexPNTTWI(ZTMP4, ZNORMAL, ZVTRIANGLE.P2.TextureUV, ZVTANGENT, Vector3.Zero, Vector3.Zero)); break;
                            }

                            // The second triangle reuses positions and normal and reads UVs from
                            // fields 11 to 16 only when the row has them.
                            if (ZVHASAMBMAT)
                            {
                                // Fill triangle data
                                ZVTRIANGLEAMBIANCE = new TriFaceBuffer();
                                ZVTRIANGLEAMBIANCE.P0.Position = ZTMP2;
                                ZVTRIANGLEAMBIANCE.P1.Position = ZTMP3;
                                ZVTRIANGLEAMBIANCE.P2.Position = ZTMP4;

                                // Fill new triangle with same position as triangle
                                // ******* We may directly copied data here, its just same *********
                                ZVTRIANGLEAMBIANCE.P0.Normal = ZNORMAL;
                                ZVTRIANGLEAMBIANCE.P1.Normal = ZNORMAL;
                                ZVTRIANGLEAMBIANCE.P2.Normal = ZNORMAL;

                                if (ZVHASAMBMAT)
                                {
                                    // Each guard checks the field count first, so a row with 11
                                    // fields leaves every second UV as the new TriFaceBuffer holds
                                    // it.
                                    if (ZVSPLIT.Length > 11) ZVTRIANGLEAMBIANCE.P0.TextureUV.X = Helper.String.StrToFloat(ZVSPLIT[11]);
                                    if (ZVSPLIT.Length > 12) ZVTRIANGLEAMBIANCE.P0.TextureUV.Y = Helper.String.StrToFloat(ZVSPLIT[12]);
                                    if (ZVSPLIT.Length > 13) ZVTRIANGLEAMBIANCE.P1.TextureUV.X = Helper.String.StrToFloat(ZVSPLIT[13]);
                                    if (ZVSPLIT.Length > 14) ZVTRIANGLEAMBIANCE.P1.TextureUV.Y = Helper.String.StrToFloat(ZVSPLIT[14]);
                                    if (ZVSPLIT.Length > 15) ZVTRIANGLEAMBIANCE.P2.TextureUV.X = Helper.String.StrToFloat(ZVSPLIT[15]);
                                    if (ZVSPLIT.Length > 16) ZVTRIANGLEAMBIANCE.P2.TextureUV.Y = Helper.String.StrToFloat(ZVSPLIT[16]);
                                }


                                // UV Transofrmation here
                                if (ZP_MIRU)
                                {
                                    // Negates the second set's U, and the block below negates its
                                    // V, just like the first set's.
                                    ZVTRIANGLEAMBIANCE.P0.TextureUV.X = -ZVTRIANGLEAMBIANCE.P0.TextureUV.X;
                                    ZVTRIANGLEAMBIANCE.P1.TextureUV.X = -ZVTRIANGLEAMBIANCE.P1.TextureUV.X;
                                    ZVTRIANGLEAMBIANCE.P2.TextureUV.X = -ZVTRIANGLEAMBIANCE.P2.TextureUV.X;
                                }

                                if (ZP_MIRV)
                                {
                                    ZVTRIANGLEAMBIANCE.P0.TextureUV.Y = -ZVTRIANGLEAMBIANCE.P0.TextureUV.Y;
                                    ZVTRIANGLEAMBIANCE.P1.TextureUV.Y = -ZVTRIANGLEAMBIANCE.P1.TextureUV.Y;
                                    ZVTRIANGLEAMBIANCE.P2.TextureUV.Y = -ZVTRIANGLEAMBIANCE.P2.TextureUV.Y;
                                }

                                // Save index of diffuse texture, which should be used for
                                // this *Faces*
                                ZVTRIANGLEAMBIANCE.ZU000000147 = ZVTMP1; // so those vertice form triangle will be saved to framebuffer approp one

                                // Save as triangle
                                ZVMESHGROUP[ZVCURMESHGROUP].Faces[ZFOR1].AmbianceTriangle = ZVTRIANGLEAMBIANCE;

                                //-------------

                                // Add new vertices, to create new triangle
                                switch (ZP_VTXTYP)
                                {
                                    //Pos, Nor, UV
                                    case VertexType.PNT: ZVMESHGROUP[ZVCURMESHGROUP].AmbianceBuffers._VerticesPNT.Add(new VertexPNT(ZTMP2, ZNORMAL, ZVTRIANGLEAMBIANCE.P0.TextureUV)); break;

                                    //Pos, Nor, UV, Tan
                                    case VertexType.PNTT: ZVMESHGROUP[ZVCURMESHGROUP].AmbianceBuffers._VerticesPNTT.Add(new VertexPNTT(ZTMP2, ZNORMAL, ZVTRIANGLEAMBIANCE.P0.TextureUV, ZNORMAL)); break;

                                    //Pos, Nor, UV, Tan, BiTan
                                    case VertexType.PNTTB: ZVMESHGROUP[ZVCURMESHGROUP].AmbianceBuffers._VerticesPNTTB.Add(new VertexPNTTB(ZTMP2, ZNORMAL, ZVTRIANGLEAMBIANCE.P0.TextureUV, ZVTANGENT, ZVBITANGENT)); break;

                                    // Pos, Nor, UV, Tan, BiTan, WIndices
                                    case VertexType.PNTTBWI: ZVMESHGROUP[ZVCURMESHGROUP].AmbianceBuffers._VerticesPNTTBWI.Add(new VertexPNTTBWI(ZTMP2, ZNORMAL, ZVTRIANGLEAMBIANCE.P0.TextureUV, ZVTANGENT, ZVBITANGENT, Vector3.Zero, Vector3.Zero)); break;
                                    // The ambiance lists here use ZVTANGENT and ZVBITANGENT like
                                    // the diffuse lists, except PNTT, which again gets the normal.
                                    case VertexType.PNTTWI: ZVMESHGROUP[ZVCURMESHGROUP].AmbianceBuffers._VerticesPNTTWI.Add(new VertexPNTTWI(ZTMP2, ZNORMAL, ZVTRIANGLEAMBIANCE.P0.TextureUV, ZVTANGENT, Vector3.Zero, Vector3.Zero)); break;
                                }

                                // Add new vertices, to create new triangle
                                switch (ZP_VTXTYP)
                                {
                                    //Pos, Nor, UV
                                    case VertexType.PNT: ZVMESHGROUP[ZVCURMESHGROUP].AmbianceBuffers._VerticesPNT.Add(new VertexPNT(ZTMP3, ZNORMAL, ZVTRIANGLEAMBIANCE.P1.TextureUV)); break;

                                    //Pos, Nor, UV, Tan
                                    case VertexType.PNTT: ZVMESHGROUP[ZVCURMESHGROUP].AmbianceBuffers._VerticesPNTT.Add(new VertexPNTT(ZTMP3, ZNORMAL, ZVTRIANGLEAMBIANCE.P1.TextureUV, ZNORMAL)); break;

                                    //Pos, Nor, UV, Tan, BiTan
                                    case VertexType.PNTTB: ZVMESHGROUP[ZVCURMESHGROUP].AmbianceBuffers._VerticesPNTTB.Add(new VertexPNTTB(ZTMP3, ZNORMAL, ZVTRIANGLEAMBIANCE.P1.TextureUV, ZVTANGENT, ZVBITANGENT)); break;

                                    // Pos, Nor, UV, Tan, BiTan, WIndices
                                    case VertexType.PNTTBWI: ZVMESHGROUP[ZVCURMESHGROUP].AmbianceBuffers._VerticesPNTTBWI.Add(new VertexPNTTBWI(ZTMP3, ZNORMAL, ZVTRIANGLEAMBIANCE.P1.TextureUV, ZVTANGENT, ZVBITANGENT, Vector3.Zero, Vector3.Zero)); break;
                                    case VertexType.PNTTWI: ZVMESHGROUP[ZVCURMESHGROUP].AmbianceBuffers._VerticesPNTTWI.Add(new VertexPNTTWI(ZTMP3, ZNORMAL, ZVTRIANGLEAMBIANCE.P1.TextureUV, ZVTANGENT, Vector3.Zero, Vector3.Zero)); break;
                                }

                                // Add new vertices, to create new triangle
                                switch (ZP_VTXTYP)
                                {
                                    //Pos, Nor, UV
                                    case VertexType.PNT: ZVMESHGROUP[ZVCURMESHGROUP].AmbianceBuffers._VerticesPNT.Add(new VertexPNT(ZTMP4, ZNORMAL, ZVTRIANGLEAMBIANCE.P2.TextureUV)); break;

                                    //Pos, Nor, UV, Tan
                                    case VertexType.PNTT: ZVMESHGROUP[ZVCURMESHGROUP].AmbianceBuffers._VerticesPNTT.Add(new VertexPNTT(ZTMP4, ZNORMAL, ZVTRIANGLEAMBIANCE.P2.TextureUV, ZNORMAL)); break;

                                    //Pos, Nor, UV, Tan, BiTan
                                    case VertexType.PNTTB: ZVMESHGROUP[ZVCURMESHGROUP].AmbianceBuffers._VerticesPNTTB.Add(new VertexPNTTB(ZTMP4, ZNORMAL, ZVTRIANGLEAMBIANCE.P2.TextureUV, ZVTANGENT, ZVBITANGENT)); break;

                                    // Pos, Nor, UV, Tan, BiTan, WIndices
                                    case VertexType.PNTTBWI: ZVMESHGROUP[ZVCURMESHGROUP].AmbianceBuffers._VerticesPNTTBWI.Add(new VertexPNTTBWI(ZTMP4, ZNORMAL, ZVTRIANGLEAMBIANCE.P2.TextureUV, ZVTANGENT, ZVBITANGENT, Vector3.Zero, Vector3.Zero)); break;
                                    case VertexType.PNTTWI: ZVMESHGROUP[ZVCURMESHGROUP].AmbianceBuffers._VerticesPNTTWI.Add(new VertexPNTTWI(ZTMP4, ZNORMAL, ZVTRIANGLEAMBIANCE.P2.TextureUV, ZVTANGENT, Vector3.Zero, Vector3.Zero)); break;
                                }

                            }

                            // Very first Calculated min max 
                            if (ZFOR1 == 0)
                            {
                                // Bounds start at the first face's first corner and widen by every
                                // corner. A group with no faces keeps zero bounds.
                                ZVMESHGROUP[ZVCURMESHGROUP].Min = ZTMP2;
                                ZVMESHGROUP[ZVCURMESHGROUP].Max = ZTMP2;
                            }
                            {
                                // Each call widens the group's bounds by one corner and writes
                                // them back through out.
                                Helper.MinMax.GetMinMaxFromVec(ZTMP2, ZVMESHGROUP[ZVCURMESHGROUP].Min, ZVMESHGROUP[ZVCURMESHGROUP].Max, out ZVMESHGROUP[ZVCURMESHGROUP].Min, out ZVMESHGROUP[ZVCURMESHGROUP].Max);
                                Helper.MinMax.GetMinMaxFromVec(ZTMP3, ZVMESHGROUP[ZVCURMESHGROUP].Min, ZVMESHGROUP[ZVCURMESHGROUP].Max, out ZVMESHGROUP[ZVCURMESHGROUP].Min, out ZVMESHGROUP[ZVCURMESHGROUP].Max);
                                Helper.MinMax.GetMinMaxFromVec(ZTMP4, ZVMESHGROUP[ZVCURMESHGROUP].Min, ZVMESHGROUP[ZVCURMESHGROUP].Max, out ZVMESHGROUP[ZVCURMESHGROUP].Min, out ZVMESHGROUP[ZVCURMESHGROUP].Max);
                            }
                        }

                        // A group counts as loaded only after all its faces. The next line ends
                        // the file, throws if empty, ends group reading if three characters or
                        // fewer, or names the next group.
                        ZVLOADEDGROUPS++;

                        ZVRDLINE++;

                        if (ZVRDLINE >= ZVCONTENTLINES.Length) break;

                        ZVLINE = ZVCONTENTLINES[ZVRDLINE].Trim();

                        if (ZVLINE.Length == 0) throw new System.Exception("Empty | Cannot read group info");

                        // A trimmed line of at most three characters ends group reading, while a
                        // longer line becomes the next group's info line.
                        if (ZVLINE.Length <= 3) break;

                        if (ZVLINE == "2;") throw new System.Exception("Empty 2; | Cannot read group info");
                    }

                    // Leaves the line loop, and nothing after the group section is read.
                    break;
                }
            }
            #endregion

            // -------------- CREATE TEXTURE
            String ZVPATH = ZP_FLPTH;
            Int32 ZVFIRSTSPLCHR = 0;

            if (ZVPATH.Contains(@"\"))
                ZVFIRSTSPLCHR = ZVPATH.LastIndexOf(@"\");
            else if (ZVPATH.Contains(@"/"))
                ZVFIRSTSPLCHR = ZVPATH.LastIndexOf(@"/");

            // With no slash or backslash in the path the index stays 0, and Remove(0) leaves an
            // empty string.
            ZVPATH = ZVPATH.Remove(ZVFIRSTSPLCHR);


            #region Load Textures
            // Translate texture id to real textuers
            TextureContent ZVDIFFUSE = null;
            String ZVNAME = "";
            UInt32 ZVDISTI = 0;
            // Only used materials are resolved. A second character of F with no dot means a hex
            // colour; otherwise the name is a file in the mesh's folder. Existing content is
            // reused, and its ZU000000020 value is stored as the id.
            for (Int32 ZFOR1 = 0; ZFOR1 < ZVDIFFUSES.Length; ZFOR1++)
            {
                if (ZVDIFFUSEUSED[ZFOR1])
                {
                    // HEX Texture
                    if (ZVDIFFUSES[ZFOR1].Substring(1, 1) == "F" && !ZVDIFFUSES[ZFOR1].Contains("."))
                    {
                        ZVDIFFUSE = null;
                        // Colour textures are keyed by the colour's ToString text, so identical
                        // colours share one 64 by 64 texture.
                        if (ZGLOBAL._TextureContMngr.GetContent(Helper.HEX.HexUtHexStrToColor(ZVDIFFUSES[ZFOR1]).ToString(), out ZVDISTI))
                        {
                            // Reused
                            ZVDIFFUSE = ZGLOBAL._TextureContMngr.GetContent(ZVDISTI);
                            ZVDIFFUSDISTIS[ZFOR1] = ZVDIFFUSE.ZU000000020;
                        }
                        else
                        {
                            // A failed load is swallowed, leaving the id at 0 for the later
                            // null-checked lookup.
                            try
                            {
                                // its pass
                                ZVDIFFUSE = ZGLOBAL._TextureContMngr.Load(64, 64, Helper.HEX.HexUtHexStrToColor(ZVDIFFUSES[ZFOR1]));
                                ZVDIFFUSDISTIS[ZFOR1] = ZVDIFFUSE.ZU000000020;
                            }
                            catch
                            {
                            }
                        }
                    }
                    else
                    {
                        // The folder from Helper.IO.GetFilePathFromURI plus the name is both the
                        // load path and the reuse key.
                        ZVNAME = Helper.IO.GetFilePathFromURI(ZP_FLPTH) + ZVDIFFUSES[ZFOR1];

                        ZVDIFFUSE = null;
                        if (ZGLOBAL._TextureContMngr.GetContent(ZVNAME, out ZVDISTI))
                        {
                            // Reused
                            ZVDIFFUSE = ZGLOBAL._TextureContMngr.GetContent(ZVDISTI);
                            ZVDIFFUSDISTIS[ZFOR1] = ZVDIFFUSE.ZU000000020;
                        }
                        else
                        {
                            try
                            {
                                // its pass
                                ZVDIFFUSE = ZGLOBAL._TextureContMngr.Load(ZVNAME, false);
                                ZVDIFFUSDISTIS[ZFOR1] = ZVDIFFUSE.ZU000000020;
                            }
                            catch
                            {
                            }
                        }
                    }

                    // Second textures follow the same rule for used materials whose second name is
                    // non-empty, and their ids go to ZVAMBIANCEDISTIS.
                    if (ZVAMBIANCES[ZFOR1] != "")
                    {
                        // HEX Texture
                        if (ZVAMBIANCES[ZFOR1].Substring(1, 1) == "F" && !ZVAMBIANCES[ZFOR1].Contains("."))
                        {
                            ZVDIFFUSE = null;
                            if (ZGLOBAL._TextureContMngr.GetContent(Helper.HEX.HexUtHexStrToColor(ZVAMBIANCES[ZFOR1]).ToString(), out ZVDISTI))
                            {
                                // Reused
                                ZVDIFFUSE = ZGLOBAL._TextureContMngr.GetContent(ZVDISTI);
                                ZVAMBIANCEDISTIS[ZFOR1] = ZVDIFFUSE.ZU000000020;
                            }
                            else
                            {
                                try
                                {
                                    // its pass
                                    ZVDIFFUSE = ZGLOBAL._TextureContMngr.Load(64, 64, Helper.HEX.HexUtHexStrToColor(ZVAMBIANCES[ZFOR1]));
                                    ZVAMBIANCEDISTIS[ZFOR1] = ZVDIFFUSE.ZU000000020;
                                }
                                catch
                                {
                                }
                            }

                        }
                        else
                        {
                            ZVNAME = Helper.IO.GetFilePathFromURI(ZP_FLPTH) + ZVAMBIANCES[ZFOR1];

                            ZVDIFFUSE = null;
                            if (ZGLOBAL._TextureContMngr.GetContent(ZVNAME, out ZVDISTI))
                            {
                                // Reused
                                ZVDIFFUSE = ZGLOBAL._TextureContMngr.GetContent(ZVDISTI);
                                ZVAMBIANCEDISTIS[ZFOR1] = ZVDIFFUSE.ZU000000020;
                            }
                            else
                            {
                                try
                                {
                                    // its pass
                                    ZVDIFFUSE = ZGLOBAL._TextureContMngr.Load(ZVNAME, false);
                                    ZVAMBIANCEDISTIS[ZFOR1] = ZVDIFFUSE.ZU000000020;
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                }
            }
            #endregion

            // Triangles and vertices are done, Now put them
            // into buffers respectively

            // Create Mesh groups
            ZP_MESH.meshGroups = new MeshGroup[1];
            // Only one output group is created. It is named after group 0 and uses group 0's
            // first-face material, so materials of later groups never reach the output.
            ZP_MESH.meshGroups[0] = new MeshGroup();

            ZP_MESH.meshGroups[0]._uid = ZP_MESH.ZU000000020;
            ZP_MESH.meshGroups[0].ZU000000048 = 1;
            ZP_MESH.meshGroups[0]._materialsCount = 1;

            ZP_MESH.meshGroups[0].name = ZVMESHGROUP[0].Name;
            // ZU000000046 takes group 0's diffuse name, and ZU000000047 is the group's position,
            // always 0 here.
            ZP_MESH.meshGroups[0].ZU000000046 = ZVMESHGROUP[0].DiffuseName;

            ZP_MESH.meshGroups[0].ZU000000047 = 0;

            // Get local framebuffer, Give it a nick
            MeshFrameBuffer ZVFRAMEB = null;
            MeshFrameBuffer ZVFRAMEBUV2 = null;

            // -----------------------------

            // Prepare MESH material, default is 1
            ZP_MESH.meshGroups[0].ZU000000056 = new MeshMaterial[1];
            ZP_MESH.meshGroups[0].ZU000000056[0] = new MeshMaterial();

            // Translate texture id to real textuers
            UInt32 ZVDISTI1 = ZVDIFFUSDISTIS[ZVMESHGROUP[0].DiffuseIndex];
            TextureContent ZVDIFFUSE1 = ZGLOBAL._TextureContMngr.GetContent(ZVDISTI1);

            // A null lookup, such as the one that follows a failed load, leaves the diffuse
            // texture unset.
            if (ZVDIFFUSE1 != null)
            {
                // Give it to MATERIAL, Use first as default
                ZP_MESH.meshGroups[0].ZU000000056[0].diffuseTextureContent = ZVDIFFUSE1;
            }

            // Second texture(Ambient maps)
            if (ZVHASAMBMAT)
            {
                // The second texture also comes from group 0, and its index equals group 0's
                // diffuse index.
                UInt32 ZVDZVDSTI = ZVAMBIANCEDISTIS[ZVMESHGROUP[0].AmbianceIndex];
                TextureContent ZVDIFFUSEA = ZGLOBAL._TextureContMngr.GetContent(ZVDZVDSTI);

                if (ZVDIFFUSEA != null)
                {
                    // Give it to MATERIAL, Use first as default
                    ZP_MESH.meshGroups[0].ZU000000056[0].ambianceTextureContent = ZVDIFFUSEA;

                }
            }

            // Walks the loaded groups in order and appends each one's vertices to the single
            // frame. A group with 3 faces adds 9 vertices and a group with 2 faces adds 6, so the
            // frame holds 15 with group 0's first, and the face count sums to 5.
            for (Int32 ZFOR1 = 0; ZFOR1 < ZVLOADEDGROUPS; ZFOR1++)
            {
                ZP_MESH.meshGroups[0].ZU000000043 += ZVMESHGROUP[ZFOR1].FacesCount;
                ZP_MESH.meshGroups[0].ZU000000044 += ZVMESHGROUP[ZFOR1].VerticesCount;

                // The mesh totals are overwritten each pass with group 0's running sums, so after
                // the last pass they equal the totals over all loaded groups.
                ZP_MESH.ZU000000044 = ZP_MESH.meshGroups[0].ZU000000044;
                ZP_MESH.ZU000000043 = ZP_MESH.meshGroups[0].ZU000000043;

                // Prepare mesh frame buffer, it should be about 1 index

                if (ZFOR1 == 0) ZP_MESH.meshGroups[0]._frames = new MeshFrameBuffer[1];
                // The frame array and frame are created only on the first pass and reused by later
                // passes.
                if (ZFOR1 == 0) ZP_MESH.meshGroups[0]._frames[0] = new MeshFrameBuffer();

                // The second frame and its ZU000000052 flag are likewise set up once, on the first
                // pass.
                if (ZVHASAMBMAT && ZFOR1 == 0)
                {
                    ZP_MESH.meshGroups[0].ZU000000052 = true;
                    ZP_MESH.meshGroups[0].ZU000000051 = new MeshFrameBuffer[1];
                    ZP_MESH.meshGroups[0].ZU000000051[0] = new MeshFrameBuffer();
                }

                // Fill the bounds
                ZP_MESH.meshGroups[0]._frames[0].ZU000000063.ZU000000005 = ZFOR1 == 0 ? ZVMESHGROUP[ZFOR1].Min : Vector3.Min(ZP_MESH.meshGroups[0]._frames[0].ZU000000063.ZU000000005, ZVMESHGROUP[ZFOR1].Min);
                // Bounds take group 0's values on the first pass and are then widened with
                // Vector3.Min and Vector3.Max. For example, Min (0,0,0) and (-1,2,0) give
                // (-1,0,0).
                ZP_MESH.meshGroups[0]._frames[0].ZU000000063.ZU000000006 = ZFOR1 == 0 ? ZVMESHGROUP[ZFOR1].Max : Vector3.Max(ZP_MESH.meshGroups[0]._frames[0].ZU000000063.ZU000000006, ZVMESHGROUP[ZFOR1].Max);

                if (ZVHASAMBMAT)
                {
                    ZP_MESH.meshGroups[0].ZU000000051[0].ZU000000063.ZU000000005 = ZFOR1 == 0 ? ZVMESHGROUP[ZFOR1].Min : Vector3.Min(ZP_MESH.meshGroups[0].ZU000000051[0].ZU000000063.ZU000000005, ZVMESHGROUP[ZFOR1].Min);
                    ZP_MESH.meshGroups[0].ZU000000051[0].ZU000000063.ZU000000006 = ZFOR1 == 0 ? ZVMESHGROUP[ZFOR1].Max : Vector3.Max(ZP_MESH.meshGroups[0].ZU000000051[0].ZU000000063.ZU000000006, ZVMESHGROUP[ZFOR1].Max);
                }

                // Get local framebuffer, Give it a nick
                ZVFRAMEB = ZP_MESH.meshGroups[0]._frames[0];

                // Fill mesh frame buffer
                ZVFRAMEB.ZU000000073 = ZP_VTXTYP;
                // MeshVertices is created only on the first pass. Each pass replaces its array
                // with the old array concatenated with the group's list, keeping file order.
                if (ZFOR1 == 0) ZVFRAMEB.ZU000000074 = new MeshVertices(ZP_VTXTYP, PrimitiveType.TriangleList);

                // Fill vertices with needed organizer
                switch (ZP_VTXTYP)
                {
                    case VertexType.PNT: ZVFRAMEB.ZU000000074._verticesPNT = (ZFOR1 == 0 ? new VertexPNT[0] : ZVFRAMEB.ZU000000074._verticesPNT).Concat(ZVMESHGROUP[ZFOR1].DiffuseBuffers._VerticesPNT).ToArray(); break;

                    case VertexType.PNTT: ZVFRAMEB.ZU000000074._verticesPNTT = (ZFOR1 == 0 ? new VertexPNTT[0] : ZVFRAMEB.ZU000000074._verticesPNTT).Concat(ZVMESHGROUP[ZFOR1].DiffuseBuffers._VerticesPNTT).ToArray(); break;

                    case VertexType.PNTTB: ZVFRAMEB.ZU000000074._verticesPNTTB = (ZFOR1 == 0 ? new VertexPNTTB[0] : ZVFRAMEB.ZU000000074._verticesPNTTB).Concat(ZVMESHGROUP[ZFOR1].DiffuseBuffers._VerticesPNTTB).ToArray(); break;

                    case VertexType.PNTTWI: ZVFRAMEB.ZU000000074._verticesPNTTWI = (ZFOR1 == 0 ? new VertexPNTTWI[0] : ZVFRAMEB.ZU000000074._verticesPNTTWI).Concat(ZVMESHGROUP[ZFOR1].DiffuseBuffers._VerticesPNTTWI).ToArray(); break;

                    case VertexType.PNTTBWI: ZVFRAMEB.ZU000000074._verticesPNTTBWI = (ZFOR1 == 0 ? new VertexPNTTBWI[0] : ZVFRAMEB.ZU000000074._verticesPNTTBWI).Concat(ZVMESHGROUP[ZFOR1].DiffuseBuffers._VerticesPNTTBWI).ToArray(); break;
                }

                // Do this additional texturing
                if (ZVHASAMBMAT)
                {
                    ZVFRAMEBUV2 = ZP_MESH.meshGroups[0].ZU000000051[0];

                    // Fill mesh frame buffer
                    ZVFRAMEBUV2.ZU000000073 = ZP_VTXTYP;
                    // The second frame grows the same way from the ambiance lists.
                    if (ZFOR1 == 0) ZVFRAMEBUV2.ZU000000074 = new MeshVertices(ZP_VTXTYP, PrimitiveType.TriangleList);

                    // Fill vertices with needed organizer
                    switch (ZP_VTXTYP)
                    {
                        case VertexType.PNT: ZVFRAMEBUV2.ZU000000074._verticesPNT = (ZFOR1 == 0 ? new VertexPNT[0] : ZVFRAMEBUV2.ZU000000074._verticesPNT).Concat(ZVMESHGROUP[ZFOR1].AmbianceBuffers._VerticesPNT).ToArray(); break;

                        case VertexType.PNTT: ZVFRAMEBUV2.ZU000000074._verticesPNTT = (ZFOR1 == 0 ? new VertexPNTT[0] : ZVFRAMEBUV2.ZU000000074._verticesPNTT).Concat(ZVMESHGROUP[ZFOR1].AmbianceBuffers._VerticesPNTT).ToArray(); break;

                        case VertexType.PNTTB: ZVFRAMEBUV2.ZU000000074._verticesPNTTB = (ZFOR1 == 0 ? new VertexPNTTB[0] : ZVFRAMEBUV2.ZU000000074._verticesPNTTB).Concat(ZVMESHGROUP[ZFOR1].AmbianceBuffers._VerticesPNTTB).ToArray(); break;

                        case VertexType.PNTTWI: ZVFRAMEBUV2.ZU000000074._verticesPNTTWI = (ZFOR1 == 0 ? new VertexPNTTWI[0] : ZVFRAMEBUV2.ZU000000074._verticesPNTTWI).Concat(ZVMESHGROUP[ZFOR1].AmbianceBuffers._VerticesPNTTWI).ToArray(); break;

                        case VertexType.PNTTBWI: ZVFRAMEBUV2.ZU000000074._verticesPNTTBWI = (ZFOR1 == 0 ? new VertexPNTTBWI[0] : ZVFRAMEBUV2.ZU000000074._verticesPNTTBWI).Concat(ZVMESHGROUP[ZFOR1].AmbianceBuffers._VerticesPNTTBWI).ToArray(); break;
                    }
                }

                // Finalisation waits for the last loaded group: earlier passes continue here, so
                // CountAll, mirroring, DefineIndices and CreateVertexBuffer run once on the merged
                // arrays. With no loaded groups the loop body never runs and no frame is created.
                if (ZFOR1 < ZVLOADEDGROUPS - 1) continue;

                // Calculate normal orvertices depright on vertex type
                ZVFRAMEB.ZU000000074.CountAll();

                // Mirroring runs before DefineIndices and CreateVertexBuffer, so both see the
                // reversed vertex order.
                if (ZP_MIRX) // is mirror
                    Helper.Graphics.ReverseVertexOrder(ZP_MESH.meshGroups);

                // Create index ANYWAY
                ZVFRAMEB.DefineIndices();

                // Create vertex AND buffer
                ZVFRAMEB.CreateVertexBuffer();


                // Process buffer
                if (ZVHASAMBMAT)
                {
                    ZVFRAMEBUV2.ZU000000074.CountAll();

                    // The second frame takes the same optional reversal before its indices and
                    // buffer are built.
                    if (ZP_MIRX) // is mirror
                        Helper.Graphics.ReverseVertexOrderUV2(ZP_MESH.meshGroups);

                    ZVFRAMEBUV2.DefineIndices();
                    ZVFRAMEBUV2.CreateVertexBuffer();
                }
            }

            ZP_MESH.ZU000000116 = false; // For make it looks like animation.

            // Create joints
            ZP_MESH.meshJoints = new MeshJoint[1];
            // One joint and one zero animation key are created even though the mesh is static.
            ZP_MESH.meshJoints[0] = new MeshJoint();


            ZP_MESH.AnimationKeys = new MeshAnimationKey[1];
            ZP_MESH.AnimationKeys[0] = new MeshAnimationKey("", 0, 0, false, 0);

            // Calculated updated min max
            Vector3 ZMIN = ZVMESHGROUP[0].Min;
            // The overall bounds merge all ZVMESHGROUP.Length entries starting from group 0, which
            // requires at least one declared group.
            Vector3 ZMAX = ZVMESHGROUP[0].Max;

            for (Int32 ZFOR1 = 0; ZFOR1 < ZVMESHGROUP.Length; ZFOR1++)
            {
                Helper.MinMax.GetMinMaxFromVec(ZVMESHGROUP[ZFOR1].Min, ZMIN, ZMAX, out ZMIN, out ZMAX);
                Helper.MinMax.GetMinMaxFromVec(ZVMESHGROUP[ZFOR1].Max, ZMIN, ZMAX, out ZMIN, out ZMAX);
            }

            ZP_MESH.baseMinMax = new MinMax[1];
            ZP_MESH.baseMinMax[0] = new MinMax(ZMIN, ZMAX);

            // groupsCount is 1 however many groups the file held, matching the single output
            // group.
            ZP_MESH.groupsCount = 1;

            ZP_MESH.ZU000000116 = false;

            ZP_MESH.jointsCount = 1;
            // jointsCount and ZU000000048 are both 1, matching the one joint and the one animation
            // key.
            ZP_MESH.ZU000000048 = 1;

            return true;
        }
        #endregion


        /// <summary>
        /// Per-face record filled from one face row: VertexCount from field 0, the material index
        /// and name, and the triangle built for each texture set.
        /// </summary>
        private class DmfFace
        {
            public Int32 VertexCount = 0;
            public Int32 Flags = 0;

            public Int32 DiffuseIndex = 0;
            public String DiffuseName = "";

            /// <summary>
            /// Set only when second textures exist, and then to the same index as the diffuse
            /// material.
            /// </summary>
            public Int32 AmbianceIndex = 0;
            public String AmbianceName = "";

            /// <summary>
            /// DiffuseTriangle is set for every parsed face, while AmbianceTriangle stays null
            /// unless second textures exist.
            /// </summary>
            public TriFaceBuffer DiffuseTriangle = null;
            public TriFaceBuffer AmbianceTriangle = null;

            public DmfFace() { }
        }


        /// <summary>
        /// Contains data for seperate dynamic vertex buffers
        /// </summary>
        private  class DmfVertexBuffers
        {
            /// <summary>
            /// Holds one texture set's unrolled vertices for a group. Only the list matching the
            /// loader's ZP_VTXTYP is ever created, so the others stay null.
            /// </summary>
            internal List<VertexPNT> _VerticesPNT = null;
            internal List<VertexPNTT> _VerticesPNTT = null;
            internal List<VertexPNTTB> _VerticesPNTTB = null;
            internal List<VertexPNTTWI> _VerticesPNTTWI = null;
            internal List<VertexPNTTBWI> _VerticesPNTTBWI = null;

            /// <summary>
            /// Creates only the list for the given VertexType, and a value outside the five cases
            /// leaves all lists null.
            /// </summary>
            internal DmfVertexBuffers(VertexType ZP_VTXTYP)
            {
                switch (ZP_VTXTYP)
                {
                    case VertexType.PNT: _VerticesPNT = new List<VertexPNT>(); break;
                    case VertexType.PNTT: _VerticesPNTT = new List<VertexPNTT>(); break;
                    case VertexType.PNTTB: _VerticesPNTTB = new List<VertexPNTTB>(); break;
                    case VertexType.PNTTWI: _VerticesPNTTWI = new List<VertexPNTTWI>(); break;
                    case VertexType.PNTTBWI: _VerticesPNTTBWI = new List<VertexPNTTBWI>(); break;
                }
            }
        }

        /// <summary>
        /// Temporary storage group meshe's data
        /// </summary>
        private class DmfGroup
        {
            /// <summary>
            /// Widened face by face during parsing, and left at zero for a group with no faces.
            /// </summary>
            public Vector3 Min; //Min bounds of this mesh Group
            public Vector3 Max; //Max bounds of this mesh Group
            public String Name = ""; //Mesh Group's name
            /// <summary>
            /// Both counts stay -1 until the group's count lines are read. VerticesCount sizes
            /// Vertices, and FacesCount sizes Faces.
            /// </summary>
            public Int32 VerticesCount = -1; //Vertices Count
            public Int32 FacesCount = -1; //Faces Count

            // Save this for temporary purpose
            public Vector3[] Vertices = new Vector3[0];
            /// <summary>
            /// Vertices holds the raw positions that face rows index into, and Faces holds one
            /// DmfFace per face row.
            /// </summary>
            public DmfFace[] Faces = new DmfFace[0];

            /// <summary>
            /// -1 means no face has been read yet. The first face sets the index and name, and
            /// later faces leave them alone.
            /// </summary>
            public Int32 DiffuseIndex = -1;
            public String DiffuseName = "";

            // Resultant Vertices and Triangles
            public Int32 AmbianceIndex = -1;
            /// <summary>
            /// Set from the same first face only when second textures exist; otherwise
            /// AmbianceIndex stays -1.
            /// </summary>
            public String AmbianceName = "";

            /// <summary>
            /// DiffuseBuffers is created for every group at the count line. AmbianceBuffers is
            /// created only when second textures were found and stays null otherwise.
            /// </summary>
            public DmfVertexBuffers DiffuseBuffers = null;
            public DmfVertexBuffers AmbianceBuffers = null;
        }
    }
}
