/*
 * Builds the island's coastal scenery in code: surface materials, a five-ring coastline profile
 * kept in envCoast, a flat pad inside the innermost ring, and a sloped bank meshed across all
 * rings. BuildCoastalLandscape reads envCoast rings 2 and 3 and the env materials to place
 * boulders, scrub and grass, and adds road lamps. BuildRealisticHarbour builds the jetty and
 * moored vessel and reuses envTwigs for its ropes. Both therefore need CreateNaturalIsland to run
 * first. The Env* generators (boulder, scrub, grass, stem prism, hull) return meshes that
 * EnvObject places under sceneRoot, jetty or vessel.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed partial class EnergyIslandDemo : MonoBehaviour
{
    /// <summary>
    /// Sets the env material fields, fills envCoast, then meshes the pad from ring 0 and the slope
    /// from all rings, so each later step reads fields set earlier in this method.
    /// </summary>
    private void CreateNaturalIsland()
    {
        // The 1.8 m texture repeat keeps grit and stone proportions physical.
        envStone = MakeSurfaceMaterial(
            "Coastal weathered bedrock",
            "rock_boulder_dry",
            new Color(0.82f, 0.83f, 0.80f),
            1.8f,
            0f,
            0.46f,
            1f
        );
        envWetStone = MakeSurfaceMaterial(
            "Dark waterline bedrock",
            "rock_boulder_dry",
            new Color(0.46f, 0.50f, 0.48f),
            1.8f,
            0.02f,
            0.38f,
            1f
        );
        // The override is applied only when the shader declares _RoughnessScale, so other shaders
        // keep their defaults.
        if (envWetStone.HasProperty("_RoughnessScale"))
            envWetStone.SetFloat("_RoughnessScale", 0.72f);

        envEarth = MakeSurfaceMaterial(
            "Coastal bank / exposed earth",
            "coast_sand_05",
            new Color(0.61f, 0.57f, 0.47f),
            8f,
            0f,
            0.32f,
            0.7f
        );
        // The three vegetation materials line up with the submesh order used by EnvScrub (twig,
        // green, dry) and EnvGrass (green, dry).
        envLeaves = MakeMaterial(
            "Wind exposed coastal scrub",
            new Color(0.25f, 0.29f, 0.19f),
            0f,
            0.04f,
            0f
        );
        envDryLeaves = MakeMaterial(
            "Dry coastal grass and leaf tips",
            new Color(0.43f, 0.40f, 0.26f),
            0f,
            0.04f,
            0f
        );
        envTwigs = MakeMaterial(
            "Weathered scrub branches",
            new Color(0.27f, 0.24f, 0.18f),
            0f,
            0.04f,
            0f
        );
        // In Unity's CullMode, 0 is Off, so the single-sided leaf and grass cards render from both
        // sides.
        envLeaves.SetFloat("_Cull", 0f);
        envDryLeaves.SetFloat("_Cull", 0f);

        // Organic island perimeter; material slots are the earth bank, rocky slope and wet waterline rock.
        Vector2[] waypoints =
        {
            new(36f, -13f), new(37f, -3f), new(37f, 8f), new(35f, 21f),
            new(25f, 25f), new(14f, 26f), new(4f, 27f), new(-5f, 28f),
            new(-12f, 30f), new(-21f, 32f), new(-29f, 31f), new(-35f, 26f),
            new(-38f, 18f), new(-39f, 8f), new(-39f, -3f), new(-40f, -15f),
            new(-38f, -28f), new(-28f, -30f), new(-17f, -30f), new(-7f, -31f),
            new(4f, -30f), new(13f, -29f), new(23f, -27f), new(32f, -23f)
        };
        // envCoast[ring][segment] has five rings. Ring 0 is the perimeter itself at height 0.25,
        // and each higher ring lies further out and lower, down to ring 4 at -2.8.
        envCoast = new Vector3[5][];
        for (int ring = 0; ring < envCoast.Length; ring++)
            envCoast[ring] = new Vector3[EnvCoastSegments];
        for (int segment = 0; segment < EnvCoastSegments; segment++)
        {
            // Each waypoint edge is split into three segments at t = 0, 1/3 and 2/3. Segment 7
            // gives waypoint 2 at t = 1/3, which lies between (37,8) and (35,21), so the point is
            // about (36.33, 12.33). The index stays inside the 24 waypoints only while
            // EnvCoastSegments is at most 72, and the modulo closes the loop back to waypoint 0.
            int waypoint = segment / 3;
            Vector2 center = Vector2.Lerp(
                waypoints[waypoint],
                waypoints[(waypoint + 1) % waypoints.Length],
                (segment % 3) / 3f
            );
            // The push direction points away from the world origin rather than along the coast's
            // normal. This works because the perimeter encloses the origin.
            Vector2 outward = center.normalized;
            // The two sine terms sum to at most 0.65 + 0.25, so coastWave stays within ±0.9.
            float coastWave = Mathf.Sin(segment * 0.43f + 0.6f) * 0.65f +
                Mathf.Sin(segment * 0.91f) * 0.25f;
            // Thin deliberately embedded pockets of beach without breaking the rock belt.
            float cutBeach = Mathf.SmoothStep(
                0f,
                1f,
                Mathf.Clamp01((-center.x - 20f) / 17f)
            ) * Mathf.SmoothStep(0f, 1f, Mathf.Clamp01((center.y - 16f) / 13f));
            // A deliberate protected inlet on the south coast gives one safe place for the
            // grounded carrier/service vessel and a concentrated shoreline outcrop.
            bool serviceInlet = center.x > 4f && center.x < 25f && center.y < -22f;

            // Inside the south inlet (x between 4 and 25, z below -22) the rings sit at evenly
            // spaced fixed distances with no wave, which gives a regular edge for the jetty placed
            // at (12, -31).
            float[] offsets = serviceInlet
                ? new[] { 0f, 0.9f, 1.9f, 3.0f, 4.0f }
                : new[]
                {
                    0f, 1.1f + coastWave * 0.9f,
                    4.0f + coastWave * 1.8f,
                    6.1f + coastWave * 2.2f,
                    8.5f + coastWave * 2.5f
                };
            // Ring 0 stays at 0.25, the same height as the pad centre, so pad and slope meet
            // without a step. cutBeach is non-zero only where x < -20 and z > 16. At waypoint
            // (-29,31) the x term is SmoothStep of 9/17, about 0.54, and the z term clamps to 1,
            // so ring 1 is raised by about 1.8 × 0.54 ≈ 0.98.
            float[] heights = new[]
            {
                0.25f,
                0.28f + coastWave * 0.15f + cutBeach * 1.8f,
                -0.35f + coastWave * 0.30f + cutBeach * 0.75f,
                -1.35f + Mathf.Sin(segment * 0.6f) * 0.04f,
                -2.8f
            };
            for (int ring = 0; ring < envCoast.Length; ring++)
            {
                // The Vector2's y becomes world z; height comes only from the heights table.
                Vector2 point = center + outward * offsets[ring];
                envCoast[ring][segment] = new Vector3(point.x, heights[ring],
                                                      point.y);
            }
        }

        // A flat compacted pad carries machines/roads while remaining below the site deck.
        const int padRing = EnvCoastSegments + 1;
        // The pad is a fan: vertex 0 at the origin plus one vertex per ring-0 point, giving
        // EnvCoastSegments triangles.
        Vector3[] padVertices = new Vector3[padRing];
        Vector2[] padUV = new Vector2[padRing];
        int[] padIndices = new int[EnvCoastSegments * 3];
        padVertices[0] = new Vector3(0f, 0.25f, 0f);
        for (int segment = 0; segment < EnvCoastSegments; segment++)
        {
            padVertices[segment + 1] = envCoast[0][segment];
            // UVs are world x and z divided by 8, so the texture repeats every 8 m. padUV[0] stays
            // (0,0), which equals the origin's projection anyway.
            padUV[segment + 1] = new Vector2(padVertices[segment + 1].x / 8f,
                                             padVertices[segment + 1].z / 8f);
            padIndices[segment * 3] = 0;
            // This wraps the last triangle back to vertex 1. With segment = EnvCoastSegments-1,
            // the index is 0 % N + 1 = 1.
            padIndices[segment * 3 + 1] = (segment + 1) % EnvCoastSegments + 1;
            padIndices[segment * 3 + 2] = segment + 1;
        }
        Mesh pad = EnvMesh("Graded industrial island platform", padVertices, padUV,
                           new[] { padIndices });
        EnvObject("Compacted construction platform", pad, Vector3.zero, Quaternion.identity,
                  Vector3.one, new[] { ground }, sceneRoot, false);

        // Exactly the supplied elevation contours are meshed as a continuous slope.
        int rowCount = EnvCoastSegments + 1;
        // The grid has rowCount = EnvCoastSegments+1 columns per ring. The extra last row repeats
        // segment 0, so u keeps rising across the closing seam instead of jumping back to 0.
        Vector3[] vertices = new Vector3[rowCount * envCoast.Length];
        Vector2[] uv = new Vector2[vertices.Length];
        var earthIndices = new List<int>();
        var rockIndices = new List<int>();
        var wetRockIndices = new List<int>();
        for (int row = 0; row <= EnvCoastSegments; row++)
        {
            int segment = row % EnvCoastSegments;
            float along = 0f;
            for (int ring = 0; ring < envCoast.Length; ring++)
            {
                // along adds up the 3D distance between rings down the slope, so v is in slope
                // metres over the 1.8 m texture repeat. u instead uses a fixed 3.1 per row rather
                // than the measured segment length.
                if (ring > 0) along += Vector3.Distance(envCoast[ring - 1][segment], envCoast[ring][segment]);
                int index = ring * rowCount + row;
                vertices[index] = envCoast[ring][segment];
                uv[index] = new Vector2(row * 3.1f / 1.8f, along / 1.8f);
            }
        }
        // The four bands span ring pairs 0–1, 1–2, 2–3 and 3–4.
        for (int band = 0; band < envCoast.Length - 1; band++)
        {
            for (int segment = 0; segment < EnvCoastSegments; segment++)
            {
                float ridge = Mathf.Sin(segment * 0.24f + 0.8f) +
                    0.48f * Mathf.Cos(segment * 0.59f);
                // Band 3 (outermost) is wet rock (submesh 2) and bands 1–2 are rock (submesh 1).
                // Band 0 is earth unless ridge exceeds 0.55. ridge lies within ±1.48; at segment 0
                // it is sin 0.8 + 0.48 ≈ 1.20, so that quad is rock.
                int material = band == 3 ? 2 : band == 0 ? (ridge > 0.55f ? 1 : 0) : 1;
                // a and b are neighbouring rows on the inner ring, and c and d are the same rows
                // on the next ring out. b = a+1 never wraps because row EnvCoastSegments exists as
                // the duplicate seam row.
                int a = band * rowCount + segment, b = a + 1, c = a + rowCount, d = c + 1;
                List<int> target = material == 0 ? earthIndices :
                    material == 1 ? rockIndices : wetRockIndices;
                target.AddRange(new[] { a, b, c, b, d, c });
            }
        }
        // The submesh order (earth, rock, wet rock) must match the material array passed to
        // EnvObject at 179.
        Mesh coast = EnvMesh("Continuous weathered coastal bank", vertices, uv,
            new[] { earthIndices.ToArray(), rockIndices.ToArray(),
                    wetRockIndices.ToArray() });
        // The grid shape is passed as (columns per ring, ring count), the same layout EnvBoulder
        // passes for its duplicated seam column.
        EnvCloseNormals(coast, rowCount, envCoast.Length);
        EnvObject("Natural coastal slope", coast, Vector3.zero, Quaternion.identity, Vector3.one,
                  new[] { envEarth, envStone, envWetStone }, sceneRoot, false);
    }

    private void BuildCoastalLandscape()
    {
        Mesh[] boulders = { EnvBoulder(1), EnvBoulder(3), EnvBoulder(6) };
        // The stride of 11 spreads the 27 boulders around the perimeter. Index 0 uses segment 4, t
        // = 0, size 1.25, scale (1.5, 0.9, 1.25), tilt (-7, 0, -3) and wet stone, because index %
        // 4 == 0.
        for (int index = 0; index < 27; index++)
        {
            // Boulders are partially sunk into the angled slope, avoiding floating cut shapes.
            int segment = (index * 11 + 4) % EnvCoastSegments;
            // t takes only the values 0, 0.16, 0.32 and 0.48, so each boulder sits between ring 2
            // and the midpoint toward ring 3.
            Vector3 anchor = Vector3.Lerp(envCoast[2][segment], envCoast[3][segment], (index % 4) * 0.16f);
            // Boulders are skipped in the box around the jetty and inlet.
            if (anchor.x > 8f && anchor.x < 24f && anchor.z < -28f) continue;
            float size = 1.25f + (index % 5) * 0.34f;
            // Each boulder is lowered by 0.18 so its base sinks into the slope.
            anchor.y -= 0.18f;
            Vector3 scale = new Vector3(size * (1.2f + index % 3 * .2f), size * 0.72f, size);
            EnvObject("Embedded shoreline outcrop", boulders[index % boulders.Length],
                anchor, Quaternion.Euler(-7 + index % 9, index * 137f, index % 7 - 3),
                scale, new[] { index % 4 == 0 ? envWetStone : envStone },
                sceneRoot, index % 4 == 1);
        }

        // Two large exposed fractured rock shelves sit away from the publicly readable
        // service/jetty area, giving the island a real outcrop rather than synthetic props.
        EnvObject("Northern exposed rock shelf", boulders[1], new Vector3(-35f, .5f, 29f),
            Quaternion.Euler(8, 23, -12), new Vector3(5.4f, 1.7f, 3.3f), new[] { envStone },
            sceneRoot, true);
        // The two shelves reuse the seed-3 and seed-6 boulder meshes, stretched with larger
        // scales.
        EnvObject("Eastern fractured rock shelf", boulders[2], new Vector3(38f, -.35f, 16f),
            Quaternion.Euler(5, -44, 4), new Vector3(3.7f, 1.4f, 2.7f), new[] { envStone },
            sceneRoot, true);

        Mesh scrub = EnvScrub(2), tallScrub = EnvScrub(5), grass = EnvGrass();
        // All 18 anchors sit at y 0.25, the ring-0 and pad height.
        Vector3[] plantAnchors =
        {
            new(-36, .25f, 9), new(-36, .25f, 6), new(-35, .25f, -4), new(-37, .25f, -14),
            new(-32, .25f, 27), new(-29, .25f, 29), new(-16, .25f, 29), new(-12, .25f, 28),
            new(0, .25f, 25), new(10, .25f, 24), new(23, .25f, 23), new(28, .25f, 21),
            new(35, .25f, 13), new(35, .25f, 8), new(35, .25f, -7), new(33, .25f, -17),
            new(-7, .25f, -28), new(-3, .25f, -27)
        };
        for (int index = 0; index < plantAnchors.Length; index++)
        {
            float size = 0.85f + (index % 4) * 0.17f;
            // Scrub alternates between the seed-2 and seed-5 meshes. The material array order
            // matches EnvScrub's submeshes: twig 0, green 1, dry 2.
            EnvObject("Salt-tolerant windswept scrub", index % 2 == 0 ? scrub : tallScrub,
                plantAnchors[index], Quaternion.Euler(0, -25 + (index % 3) * 12, 0),
                new Vector3(size * 1.15f, size * .85f, size),
                new[] { envTwigs, envLeaves, envDryLeaves }, sceneRoot, index % 3 == 0);
            for (int clump = 0; clump < 2; clump++)
            {
                // Two grass clumps per anchor, at offsets (+1.4, 0, -0.7) and (-0.9, 0, 1.2), each
                // with its own yaw (index*47 + clump*60) and a scale from 0.7 to 1.02.
                Vector3 position = plantAnchors[index] + new Vector3(clump == 0 ? 1.4f :
                    -0.9f, 0, clump == 0 ? -.7f : 1.2f);
                EnvObject("Coastal tussock grass", grass, position,
                    Quaternion.Euler(0, index * 47 + clump * 60, 0), Vector3.one *
                    (.7f + index % 3 * .16f), new[] { envLeaves, envDryLeaves },
                    sceneRoot, false);
            }
        }

        // A line of service road lamps below the service apron.
        for (int index = 0; index < 5; index++)
        {
            // Lamps stand at x = -27, -15, -3, 9 and 21 along z = -4.
            Vector3 anchor = new(index * 12f - 27f, 0f, -4f);
            Cylinder("Service road lamp", anchor + Vector3.up * 2.4f, new Vector3(.09f, 2f, .09f),
                darkMetal, sceneRoot, visibility: CameraView.Overview);
            Cube("Lamp outreach", anchor + new Vector3(0, 4.42f, -.4f), new Vector3(.12f, .1f, 1f),
                metal, sceneRoot, visibility: CameraView.Overview);
            Cube("LED luminaire", anchor + new Vector3(0, 4.34f, -.84f), new Vector3(.31f, .07f, .48f),
                white, sceneRoot, visibility: CameraView.Overview);
            Cube("Lamp footing", anchor + Vector3.up * .39f, new Vector3(.36f, .28f, .36f),
                concrete, sceneRoot, visibility: CameraView.Overview);
        }
    }

    private void BuildRealisticHarbour()
    {
        // The jetty transform is placed inside the south inlet, and every pier part below is
        // created with jetty as parent.
        Transform jetty = Empty("Service jetty", new Vector3(12f, 0f, -31f), sceneRoot);
        // Terminal apron and pier deck.
        Cube("Precast service pier", new Vector3(0f, .1f, -5.4f), new Vector3(4.2f, .48f, 14f),
             concrete, jetty, visibility: CameraView.Overview);
        Cube("Pier underside cross member", new Vector3(0f, -.2f, -6f),
             new Vector3(3.8f, .35f, 12f), darkConcrete, jetty, visibility: CameraView.Overview);
        Cube("Dock edge warning paint", new Vector3(1.86f, .345f, -5.4f),
             new Vector3(.12f, .01f, 13.7f), orange, jetty, visibility: CameraView.Overview);
        // Four pile pairs at z = -1, -4.4, -7.8 and -11.2. The handrail from -0.5 to -11.5 covers
        // all four posts.
        for (int pair = 0; pair < 4; pair++)
        {
            float z = -1f - pair * 3.4f;
            // Twin driven piles with a floating movement joint and displacement bollard.
            Cube("Concrete pier pile", new Vector3(-1.45f, -1.6f, z), new Vector3(.48f, 3.5f, .48f),
                 darkConcrete, jetty, visibility: CameraView.Overview);
            Cube("Concrete pier pile", new Vector3(1.45f, -1.6f, z), new Vector3(.48f, 3.5f, .48f),
                 darkConcrete, jetty, visibility: CameraView.Overview);
            Cube("Pier movement joint", new Vector3(0f, .347f, z), new Vector3(4f, .012f, .025f),
                 darkConcrete, jetty, visibility: CameraView.Overview);
            Cylinder("Steel mooring bollard", new Vector3(1.62f, .59f, z),
                     new Vector3(.23f, .24f, .23f), darkMetal, jetty, visibility: CameraView.Overview);
            Cube("Bollard head", new Vector3(1.62f, .82f, z), new Vector3(.48f, .11f, .18f),
                 darkMetal, jetty, visibility: CameraView.Overview);
            Cube("Pier rubber fender", new Vector3(2.14f, -.35f, z), new Vector3(.2f, 1.25f, .46f),
                 darkMetal, jetty, visibility: CameraView.Overview);
            // No railing on the seaward side, but landside traffic remains protected.
            Cube("Land-side pier rail post", new Vector3(-1.9f, .83f, z),
                 new Vector3(.065f, 1f, .065f), metal, jetty, visibility: CameraView.Overview);
        }
        Beam("Land-side pier handrail", new Vector3(-1.9f, 1.31f, -.5f),
             new Vector3(-1.9f, 1.31f, -11.5f), .065f, metal, jetty);
        Beam("Land-side pier midrail", new Vector3(-1.9f, .84f, -.5f),
             new Vector3(-1.9f, .84f, -11.5f), .04f, metal, jetty);

        // The vessel is a child of jetty. The hull mesh's submesh order (paint, antifouling)
        // matches the two materials given at 294.
        Transform vessel = Empty("Electric service vessel", new Vector3(5.8f, -.83f, -6.3f), jetty);
        Material hullPaint = MakeMaterial("Working vessel / warm white paint",
            new Color(.73f, .73f, .66f), 0.1f, .32f, 0f);
        Material hullBottom = MakeMaterial("Working vessel / dark antifouling",
            new Color(.13f, .17f, .18f), 0.05f, .22f, 0f);
        // One continuous welded plate shell with a centreline keel and a hard chine.
        Mesh hullMesh = EnvVesselHull();
        EnvObject("Welded hard-chine service hull", hullMesh, Vector3.zero, Quaternion.identity,
                  Vector3.one, new[] { hullPaint, hullBottom }, vessel, true);
        Mesh deck = EnvVesselDeck();
        EnvObject("Non-slip work deck", deck, Vector3.zero, Quaternion.identity,
                  Vector3.one, new[] { darkMetal }, vessel, false);
        Mesh cabin = EnvVesselCabin();
        EnvObject("Raked service wheelhouse", cabin, Vector3.zero, Quaternion.identity,
                  Vector3.one, new[] { hullPaint }, vessel, true);
        // The builder has one submesh for glass. The two side panes mirror each other with their
        // vertex order reversed, so both wind the same way when seen from outside.
        EnvMeshBuilder glazing = new(1);
        // Front windscreen and the two side windows of the wheelhouse.
        glazing.Quad(new(-.79f, .83f, -.548f), new(-.75f, 1.43f, -.39f),
            new(.75f, 1.43f, -.39f), new(.79f, .83f, -.548f), 0);
        glazing.Quad(new(-.941f, .79f, -.31f), new(-.941f, .79f, 1.29f),
            new(-.89f, 1.4f, 1.25f), new(-.89f, 1.4f, -.1f), 0);
        glazing.Quad(new(.941f, .79f, 1.29f), new(.941f, .79f, -.31f),
            new(.89f, 1.4f, -.1f), new(.89f, 1.4f, 1.25f), 0);
        EnvObject("Wheelhouse glazing", EnvBuild("Wheelhouse glass mesh", glazing), Vector3.zero,
                  Quaternion.identity, Vector3.one, new[] { glass },
                  vessel, false);
        Cube("Wheelhouse roof overhang", new Vector3(0f, 1.61f, .6f), new Vector3(1.95f, .1f, 2.12f),
             hullPaint, vessel, visibility: CameraView.Overview);
        Cube("Wheelhouse PV roof", new Vector3(0f, 1.68f, .65f), new Vector3(1.65f, .035f, 1.8f),
             solar, vessel, visibility: CameraView.Overview);
        Cube("Aft equipment locker", new Vector3(.64f, .48f, 2.53f), new Vector3(.7f, .47f, .83f),
             hullPaint, vessel, visibility: CameraView.Overview);
        Beam("Radio mast", new Vector3(-.56f, 1.7f, 1.02f), new Vector3(-.56f, 2.39f, 1.02f), .045f,
             darkMetal, vessel);
        Beam("Bow work rail / port", new Vector3(-.92f, .78f, -2f), new Vector3(-.36f, .78f, -3.05f),
             .04f, metal, vessel);
        Beam("Bow work rail / starboard", new Vector3(.92f, .78f, -2f), new Vector3(.36f, .78f, -3.05f),
             .04f, metal, vessel);
        // Three port fenders at z -0.05, 1.25 and 2.55. The stanchions at z 1.8, 2.45 and 3.1
        // match the aft handrail ends at 333.
        for (int fender = 0; fender < 3; fender++)
        {
            float z = -.05f + fender * 1.3f;
            Cube("Vessel rubber rubbing fender", new Vector3(-1.32f, -.02f, z), new Vector3(.16f, .51f, .34f),
                 hullBottom, vessel, visibility: CameraView.Overview);
            Beam("Aft handrail stanchion", new Vector3(-1.13f, .28f, 1.8f + fender * .65f),
                 new Vector3(-1.13f, .86f, 1.8f + fender * .65f), .04f, metal, vessel);
        }
        Beam("Aft handrail", new Vector3(-1.13f, .86f, 1.8f), new Vector3(-1.13f, .86f, 3.1f),
             .04f, metal, vessel);
        // Two crossed mooring lines run from the pier bollards down to the vessel.
        Beam("Forward mooring rope", new Vector3(1.67f, .84f, -4.4f),
             new Vector3(4.55f, -.46f, -7.5f), .035f, envTwigs, jetty);
        // The two ropes start at z -4.4 and -7.8, the bollards of pairs 1 and 2, just above the
        // 0.82 bollard head, and cross on their way to the vessel.
        Beam("Aft mooring rope", new Vector3(1.67f, .84f, -7.8f),
             new Vector3(4.5f, -.46f, -3.8f), .035f, envTwigs, jetty);
        // Cube's result is rotated -20.5° about z so the gangway slopes from the pier deck down
        // toward the vessel.
        Cube("Short boarding gangway", new Vector3(3.2f, -.1f, -4.4f), new Vector3(2.7f, .09f, .77f),
             darkMetal, jetty, visibility: CameraView.Overview).transform.localRotation =
            Quaternion.Euler(0, 0, -20.5f);
    }

    private Mesh EnvBoulder(int seed)
    {
        float[] heights = { -.6f, -.4f, -.15f, .15f, .4f, .65f };
        float[] radii = { .48f, .84f, 1.0f, .91f, .64f, .22f };
        const int segments = 16;
        // Six rings of 17 vertices, where column 16 repeats column 0's angle for the UV seam, plus
        // a bottom and a top cap vertex: 6 × 17 + 2 = 104.
        Vector3[] vertices = new Vector3[(segments + 1) * heights.Length + 2];
        Vector2[] uv = new Vector2[vertices.Length];
        var indices = new List<int>();
        for (int ring = 0; ring < heights.Length; ring++)
        {
            for (int column = 0; column <= segments; column++)
            {
                // The ring * 0.035 term twists each ring slightly relative to the one below.
                float angle = Mathf.PI * 2f * (column % segments) / segments + ring * .035f;
                // jagged scales the radius by between about 0.845 and 1.155; seed shifts the
                // pattern so each seed gives a different rock.
                float jagged = 1f + Mathf.Sin(angle * 3 + seed) * .10f +
                    Mathf.Cos(angle * 5 + seed * .7f + ring * .16f) * .055f;
                // The ring*0.035 x shift and -ring*0.025 z shift shear the rock sideways. The
                // height wobbles by ±0.06 around the ring's height.
                vertices[ring * (segments + 1) + column] = new Vector3(
                    Mathf.Cos(angle) * radii[ring] * jagged + ring * .035f,
                    heights[ring] + Mathf.Sin(angle * 2 + seed) * .06f,
                    Mathf.Sin(angle) * radii[ring] * jagged - ring * .025f);
                // u is arc length on a unit circle over 1.8, and v runs from 0 to about 0.69 over
                // the height range.
                uv[ring * (segments + 1) + column] = new Vector2(
                    column * Mathf.PI * 2f / segments / 1.8f,
                    (heights[ring] + .6f) / 1.8f);
            }
        }
        for (int ring = 0; ring < heights.Length - 1; ring++)
        {
            for (int column = 0; column < segments; column++)
            {
                int a = ring * (segments + 1) + column;
                // b and c are on the ring above, and d is the next column on the same ring.
                int b = a + segments + 1, c = b + 1, d = a + 1;
                indices.AddRange(new[] { a, b, c, a, c, d });
            }
        }
        int bottom = (segments + 1) * heights.Length, top = bottom + 1;
        // The top apex (0.18, 0.69, -0.13) sits roughly over the top ring's sheared centre (5 ×
        // 0.035, -5 × 0.025). The bottom point lies under ring 0, which has no shift.
        vertices[bottom] = new Vector3(0, -.6f, 0); vertices[top] = new Vector3(.18f, .69f, -.13f);
        uv[bottom] = new Vector2(.5f, 0); uv[top] = new Vector2(.5f, .72f);
        for (int column = 0; column < segments; column++)
        {
            int lower = (heights.Length - 1) * (segments + 1);
            // The bottom fan uses ring-0 indices directly because ring 0 starts at index 0. lower
            // is the first index of ring 5, which the top fan closes.
            indices.AddRange(new[] { bottom, column, column + 1, top, lower + column + 1,
                                     lower + column });
        }
        Mesh result = EnvMesh("Weathered irregular bedrock " + seed, vertices, uv,
            new[] { indices.ToArray() });
        EnvCloseNormals(result, segments + 1, heights.Length);
        return result;
    }

    private Mesh EnvScrub(int seed)
    {
        // Three-level spray: a leaning stem, three branch levels and layered x-crossed cards.
        EnvMeshBuilder builder = new(3); // twig, dark green, dry green
        for (int stem = 0; stem < 7; stem++)
        {
            // 2.39996 rad is the golden angle, so the seven stems spread evenly around the base
            // without lining up.
            float angle = stem * 2.39996f + seed;
            Vector3 baseAnchor = new(Mathf.Cos(angle) * .18f, 0, Mathf.Sin(angle) * .18f);
            // Tops lean +0.36 in x, and stem % 3 sets heights of 0.55, 0.73 and 0.91.
            Vector3 top = new(Mathf.Cos(angle) * .53f + .36f, .55f + stem % 3 * .18f,
                              Mathf.Sin(angle) * .43f);
            EnvStem(builder, baseAnchor, top, .03f, 0);
            for (int level = 0; level < 3; level++)
            {
                // Branches leave the stem at 38%, 58% and 78% of its length.
                Vector3 branch = Vector3.Lerp(baseAnchor, top, .38f + level * .2f);
                float branchAngle = angle + level * 1.7f;
                Vector3 end = branch + new Vector3(Mathf.Cos(branchAngle) * .31f + .1f, .12f,
                                                   Mathf.Sin(branchAngle) * .27f);
                EnvStem(builder, branch, end, .013f, 0);
                for (int card = 0; card < 3; card++)
                {
                    Vector3 cardBase = Vector3.Lerp(branch, end,
                        .28f + card * .29f);
                    Vector3 offset = new(Mathf.Cos(branchAngle + card * 1.4f) * .22f + .15f,
                        .06f, Mathf.Sin(branchAngle + card * 1.4f) * .19f);
                    // side is horizontal-ish and perpendicular to offset, so each card is a
                    // diamond 0.152 wide at its middle and as long as offset.
                    Vector3 side = new Vector3(-offset.z, .026f, offset.x).normalized * .076f;
                    Vector3 tip = cardBase + offset * .5f;
                    // (stem+card) % 5 == 0 picks the dry submesh. Stem 0 card 0 is dry, and most
                    // other cards use green. Each mesh gets 63 cards.
                    builder.Quad(cardBase, tip - side, cardBase + offset, tip + side,
                                 (stem + card) % 5 == 0 ? 2 : 1);
                }
            }
        }
        return EnvBuild("Open wind-pruned scrub " + seed, builder);
    }

    private Mesh EnvGrass()
    {
        EnvMeshBuilder builder = new(2);
        for (int blade = 0; blade < 13; blade++)
        {
            // Blades use the golden angle too, with roots on a 0.19 radius circle and heights from
            // 0.28 to 0.54.
            float angle = blade * 2.39996f;
            Vector3 root = new(Mathf.Cos(angle) * .19f, 0, Mathf.Sin(angle) * .19f);
            float height = .28f + blade % 5 * .065f;
            Vector3 mid = root + new Vector3(.09f, height * .65f, 0);
            Vector3 tip = root + new Vector3(.23f + Mathf.Cos(angle) * .14f, height,
                                             Mathf.Sin(angle) * .09f);
            Vector3 side = new Vector3(Mathf.Cos(angle), 0, Mathf.Sin(angle)) * .025f;
            // Each blade is a quad that narrows from 0.05 to 0.0275 wide at mid, then a triangle
            // to the tip. Blades with blade % 3 == 0 use submesh 0 (envLeaves at the caller) and
            // the rest use submesh 1.
            builder.Quad(root - side, mid - side * .55f, mid + side * .55f, root + side,
                         blade % 3 == 0 ? 0 : 1);
            builder.Triangle(mid - side * .55f, tip, mid + side * .55f,
                             blade % 3 == 0 ? 0 : 1);
        }
        return EnvBuild("Bent coastal grass blades", builder);
    }

    /// <summary>
    /// Builds an open three-sided prism along start→end, with the end radius half the start radius
    /// so stems taper.
    /// </summary>
    private static void EnvStem(EnvMeshBuilder builder, Vector3 start, Vector3 end,
                                float width, int material)
    {
        Vector3 axis = (end - start).normalized;
        // Crossing with forward gives a zero vector when the axis runs along z. The sqrMagnitude
        // check then falls back to right so the frame stays defined.
        Vector3 perpendicular = Vector3.Cross(axis, Vector3.forward).normalized;
        if (perpendicular.sqrMagnitude < .1f) perpendicular = Vector3.right;
        Vector3 second = Vector3.Cross(axis, perpendicular).normalized;
        Vector3[] lower = new Vector3[3], upper = new Vector3[3];
        for (int spoke = 0; spoke < 3; spoke++)
        {
            float angle = spoke * Mathf.PI * 2f / 3f;
            Vector3 offset = (perpendicular * Mathf.Cos(angle) +
                second * Mathf.Sin(angle)) * width;
            lower[spoke] = start + offset;
            upper[spoke] = end + offset * .5f;
        }
        for (int spoke = 0; spoke < 3; spoke++)
            builder.Quad(lower[spoke], lower[(spoke + 1) % 3], upper[(spoke + 1) % 3],
                         upper[spoke], material);
    }

    // Offshore service hull built from seven cross-section stations along z. Each station
    // is a seven-point contour: sheer, chine and bilge points on both sides plus the keel.
    // Neighbouring stations are joined with flat quads; the bow and transom are closed
    // with triangle fans.
    private Mesh EnvVesselHull()
    {
        float[] z = { -3.70f, -3.20f, -2.40f, -0.80f, 1.40f, 3.00f, 3.50f };
        // Half-beam grows from 0.06 at the bow (a 0.12 wide apex) to 1.35 amidships, then narrows
        // slightly to 1.23 at the transom.
        float[] x = { 0.06f, 0.50f, 1.15f, 1.35f, 1.33f, 1.25f, 1.23f };
        // One width+height contour per station: a sharp bow (nearly zero width at the apex),
        // a square transom, and a small rise of the sheer toward the bow.
        Vector3[] contours = new Vector3[z.Length * 7];
        for (int station = 0; station < z.Length; station++)
        {
            float beam = x[station];
            float zz = z[station];
            // The first two stations rise by 0.34 and 0.17, lifting the bow sheer.
            float sheer = station < 2 ? (2 - station) * 0.17f : 0f;
            contours[station * 7 + 0] = new Vector3(-beam, 0.22f + sheer, zz);
            contours[station * 7 + 1] = new Vector3(-beam * 0.96f, -0.35f + sheer, zz);
            contours[station * 7 + 2] = new Vector3(-beam * 0.64f, -0.96f + sheer, zz);
            contours[station * 7 + 3] = new Vector3(0, -1.14f + sheer, zz);
            contours[station * 7 + 4] = new Vector3(beam * 0.64f, -0.96f + sheer, zz);
            contours[station * 7 + 5] = new Vector3(beam * 0.96f, -0.35f + sheer, zz);
            contours[station * 7 + 6] = new Vector3(beam, 0.22f + sheer, zz);
        }
        EnvMeshBuilder builder = new(2); // cream paint + dark antifouling below the chine
        for (int segment = 0; segment < z.Length - 1; segment++)
        {
            for (int column = 0; column < 6; column++)
            {
                // Columns 0 and 5 span sheer to chine on each side and get submesh 0. Columns 1–4
                // run below the chines to the keel and get submesh 1.
                builder.Quad(contours[segment * 7 + column],
                             contours[segment * 7 + column + 1],
                             contours[(segment + 1) * 7 + column + 1],
                             contours[(segment + 1) * 7 + column],
                             column == 0 || column == 5 ? 0 : 1);
            }
        }
        for (int column = 1; column < 6; column++)
        {
            // Both fans cover the 7-point contour with five triangles from point 0. The transom's
            // vertex order is reversed so it faces aft while the bow faces forward. Both fans use
            // submesh 1.
            builder.Triangle(contours[0], contours[column + 1], contours[column], 1);
            int transom = (z.Length - 1) * 7;
            builder.Triangle(contours[transom], contours[transom + column],
                contours[transom + column + 1], 1);
        }
        return EnvBuild("Seven-station hard-chine vessel hull", builder);
    }
}
