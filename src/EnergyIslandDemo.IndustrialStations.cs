/*
 * Builds the static geometry of an energy site from primitive helpers and procedural meshes: three
 * wind turbines, a yard of four battery containers with power-conversion cabinets, a control
 * building and a transformer compound. Each builder makes an empty parent under sceneRoot, places
 * most parts in that parent's local space, and ends by passing the parent to
 * CountIndustrialTriangles. Every builder except BuildIndustrialTransformer calls
 * EnsureIndustrialMaterials first. The transformer builder runs only at the end of
 * BuildIndustrialControlCentre, so the materials already exist when it starts. Large meshes get
 * box colliders through IndustrialPick, which maps each collider to a CameraView in pickTargets,
 * and each turbine's rotor parent is appended to rotors.
 */
using UnityEngine;
using UnityEngine.Rendering;

public sealed partial class EnergyIslandDemo : MonoBehaviour
{
    /// <summary>
    /// Places three identical turbines. Each turbine has a ground pad, a tower, a nacelle and a
    /// three-blade rotor, and gets its own parent object so the whole stack moves with one base
    /// position.
    /// </summary>
    void BuildIndustrialWind()
    {
        // Every part below uses the industrial materials, so they must exist before the first Cube
        // or Cylinder call.
        EnsureIndustrialMaterials();
        // The four meshes are built once per call, before the loop, and the loop only reads these
        // fields. All three turbines are therefore handed the same Mesh objects.
        industrialBlade = BuildIndustrialAirfoil();
        industrialNacelle = IndustrialLoft("Streamlined nacelle shell",
            new[] { -2.05f, -1.82f, -1.10f, 1.25f, 2.03f, 2.36f }, new[] { .6f, .82f, .92f, .89f, .66f, .28f },
            new[] { .54f, .71f, .76f, .73f, .53f, .23f }, 20, .64f);
        industrialSpinner = IndustrialLoft("Aerodynamic rotor spinner",
            new[] { -1.17f, -1.01f, -.68f, -.24f, .22f }, new[] { .025f, .24f, .52f, .65f, .65f },
            new[] { .025f, .24f, .52f, .65f, .65f }, 20, 1f);
        industrialTower = IndustrialLoft("Smooth tapered steel tower",
            new[] { 0f, .35f, 7.2f, 14.2f, 20.05f }, new[] { .77f, .77f, .58f, .4f, .3f },
            new[] { .77f, .77f, .58f, .4f, .3f }, 24, 1f);
        // These base positions are in sceneRoot space. The cable duct below adds offsets to them
        // directly, so they must stay in the same space as its parent.
        Vector3[] turbineBases = { new Vector3(-25f, 0f, 12f), new Vector3(-23f, 0f, 25f), new Vector3(-8f, 0f, 23f) };
        for (int t = 0; t < turbineBases.Length; t++)
        {
            // t + 1 numbers the turbines from one, which gives the names WTG-01, WTG-02 and
            // WTG-03.
            Transform turbine = Empty("WTG-0" + (t + 1) + " / industrial turbine", turbineBases[t], sceneRoot);
            Cylinder("Drainage aggregate", new Vector3(0, .30f, 0), new Vector3(5.4f, .025f, 5.4f), gravel, turbine, false, CameraView.Overview);
            Cylinder("Reinforced concrete foundation", new Vector3(0, .48f, 0), new Vector3(3.4f, .16f, 3.4f), concrete, turbine, true, CameraView.Wind);
            Cylinder("Tower bolted base flange", new Vector3(0, .70f, 0), new Vector3(1.81f, .06f, 1.81f), industrialTrim, turbine, false, CameraView.Overview);
            // A -90° turn about X carries the mesh's local +Z axis onto world up, so whatever the
            // loft lays out along Z stands vertical.
            GameObject tower = IndustrialMeshObject("Tapered rolled steel tower", industrialTower,
                new Vector3(0, .77f, 0), Quaternion.Euler(-90, 0, 0), white, turbine, true);
            // Only the mesh-backed parts (tower, nacelle, hub and blades) get pick colliders, and
            // all of them select the Wind view.
            IndustrialPick(tower, CameraView.Wind);
            for (int i = 0; i < 12; i++)
            {
                // This gives twelve nuts spaced PI/6 (30°) apart on a .83 ring. For example, i = 3
                // gives a = PI/2, which places the nut at (0, .78, .83).
                float a = i * Mathf.PI / 6f;
                Cube("Foundation anchor nut", new Vector3(Mathf.Cos(a) * .83f, .78f, Mathf.Sin(a) * .83f),
                    new Vector3(.08f, .09f, .08f), industrialTrim, turbine, false, CameraView.Overview);
            }
            Cube("Tower access door recess", new Vector3(0, 1.66f, -.76f), new Vector3(.48f, 1.40f, .04f), industrialTrim, turbine, false, CameraView.Overview);
            Cube("Tower flush access door", new Vector3(0, 1.66f, -.79f), new Vector3(.42f, 1.33f, .025f), industrialCladding, turbine, false, CameraView.Overview);
            Cube("Door latch", new Vector3(.12f, 1.59f, -.817f), new Vector3(.04f, .16f, .03f), industrialTrim, turbine, false, CameraView.Overview);
            Cube("Service doorstep", new Vector3(0, .78f, -1.04f), new Vector3(.66f, .13f, .48f), concrete, turbine, false, CameraView.Overview);
            GameObject nacelle = IndustrialMeshObject("Rounded composite nacelle", industrialNacelle,
                new Vector3(0, 21.08f, .16f), Quaternion.identity, white, turbine, true);
            IndustrialPick(nacelle, CameraView.Wind);
            // side takes only the values -1 and +1, so the intake and its vanes are mirrored onto
            // both flanks of the nacelle at x = ±.905.
            for (int side = -1; side <= 1; side += 2)
            {
                Cube("Nacelle radiator intake", new Vector3(side * .905f, 21.11f, .54f), new Vector3(.024f, .43f, 1.30f), industrialTrim, turbine, false, CameraView.Overview);
                // The seven vanes step .16 apart along z, from .03 to .99, on the same flank as
                // their intake.
                for (int slat = 0; slat < 7; slat++)
                    Cube("Nacelle intake vane", new Vector3(side * .924f, 21.11f, slat * .16f + .03f), new Vector3(.025f, .39f, .035f), industrialCladding, turbine, false, CameraView.Overview);
            }
            Cube("Nacelle roof maintenance hatch", new Vector3(0, 21.85f, .91f), new Vector3(.71f, .045f, .91f), industrialCladding, turbine, false, CameraView.Overview);
            Cylinder("Wind vane mast", new Vector3(0, 22.05f, 1.33f), new Vector3(.035f, .20f, .035f), industrialTrim, turbine, false, CameraView.Overview);
            Beam("Anemometer arm", new Vector3(-.25f, 22.23f, 1.33f), new Vector3(.25f, 22.23f, 1.33f), .035f, industrialTrim, turbine);
            // The hub and blades are children of this transform, so rotating it turns the whole
            // rotor together. Adding it to rotors makes it reachable by any code that iterates
            // that list.
            Transform rotorMount = Empty("Rotor animation", new Vector3(0, 21.08f, -2.12f), turbine);
            rotors.Add(rotorMount);
            GameObject hub = IndustrialMeshObject("Rotor hub and streamlined nose", industrialSpinner,
                Vector3.zero, Quaternion.identity, white, rotorMount, true);
            IndustrialPick(hub, CameraView.Wind);
            // Each blade gets its own empty parent rotated about Z by 0°, 120° or 240°. This lets
            // every blade reuse the shared airfoil mesh with an identity local rotation.
            for (int i = 0; i < 3; i++)
            {
                Transform blade = Empty("Composite airfoil " + (i + 1), Vector3.zero, rotorMount);
                blade.localRotation = Quaternion.Euler(0, 0, i * 120f);
                GameObject airfoil = IndustrialMeshObject("Twisted airfoil blade", industrialBlade,
                    Vector3.zero, Quaternion.identity, white, blade, true);
                IndustrialPick(airfoil, CameraView.Wind);
            }
            // The duct is parented to sceneRoot, so both ends are in that space. Its start is the
            // base plus an offset, and its end is pinned at x = -15.5 with the same z, so each
            // duct runs straight along X to a common x.
            Beam("Turbine cable duct", turbineBases[t] + new Vector3(0, .43f, -1.6f),
                new Vector3(-15.5f, .43f, turbineBases[t].z - 1.6f), .1f, industrialTrim, sceneRoot);
            // The count runs once per turbine, after all of its children exist.
            CountIndustrialTriangles(turbine);
        }
    }

    /// <summary>
    /// Lays out a fenced apron holding four battery containers in a 2×2 grid, plus a row of four
    /// PCS cabinets on its +z side, all under one storage parent.
    /// </summary>
    void BuildIndustrialStorage()
    {
        EnsureIndustrialMaterials();
        // The fan mesh is built lazily and kept in the field. Later calls reuse it, and Unity's
        // bool test also rebuilds it if the mesh was destroyed.
        if (!industrialFan) industrialFan = BuildIndustrialFan();
        Transform storage = Empty("BESS / industrial battery storage", new Vector3(-23, 0, -18), sceneRoot);
        Cube("Storage reinforced apron", new Vector3(0, .34f, 0), new Vector3(23.0f, .2f, 16f), concrete, storage, true, CameraView.Storage);
        // Five joints run at x = -8.6, -4.3, 0, 4.3 and 8.6, sitting just above the apron's top.
        for (int x = -2; x <= 2; x++)
            Cube("Concrete expansion joint", new Vector3(x * 4.30f, .447f, 0), new Vector3(.026f, .006f, 15.8f), darkConcrete, storage, false, CameraView.Overview);
        for (int i = 0; i < 4; i++)
        {
            // i % 2 chooses the column and i / 2 the row. For example, i = 3 gives x = 9.3 - 4.65
            // = 4.65 and z = 7.0 - 3.5 = 3.5.
            Transform bay = Empty("BESS-0" + (i + 1) + " / battery enclosure", new Vector3((i % 2) * 9.3f - 4.65f, 0, (i / 2) * 7.0f - 3.5f), storage);
            for (int side = -1; side <= 1; side += 2)
                Cube("Container concrete sleeper", new Vector3(side * 2.74f, .59f, 0), new Vector3(.51f, .28f, 3.12f), concrete, bay, false, CameraView.Overview);
            Cube("Container sealed steel body", new Vector3(0, 2.04f, 0), new Vector3(6.85f, 2.64f, 2.82f), industrialCladding, bay, true, CameraView.Storage);
            Cube("ISO lower frame", new Vector3(0, .78f, 0), new Vector3(7.03f, .17f, 2.98f), industrialTrim, bay, false, CameraView.Overview);
            Cube("Container upper frame", new Vector3(0, 3.36f, 0), new Vector3(7.03f, .11f, 2.98f), industrialCladding, bay, false, CameraView.Overview);
            for (int x = -1; x <= 1; x += 2) for (int z = -1; z <= 1; z += 2)
                Cube("Container structural corner post", new Vector3(x * 3.43f, 2.05f, z * 1.42f), new Vector3(.16f, 2.63f, .16f), industrialTrim, bay, false, CameraView.Overview);
            // Twenty ribs step .319 apart from -3.03, which ends at about 3.031, so the pattern is
            // centred on the body. side * 1.432 places each rib row just outside a flank.
            for (int side = -1; side <= 1; side += 2)
                for (int rib = 0; rib < 20; rib++)
                    Cube("Shallow pressed steel corrugation", new Vector3(-3.03f + rib * .319f, 2.04f, side * (1.41f + .022f)),
                        new Vector3(.067f, 2.33f, .053f), industrialCladding, bay, false, CameraView.Overview);
            for (int door = 0; door < 2; door++)
            {
                // The two doors sit at x = -2.82 and -1.90, near the -x end of the front face.
                // Every door part below is offset from this x.
                float x = -2.82f + door * .92f;
                Cube("Battery rack access door", new Vector3(x, 2.02f, -1.483f), new Vector3(.87f, 2.16f, .07f), white, bay, false, CameraView.Overview);
                Cube("Door weather seal", new Vector3(x + .43f, 2.02f, -1.527f), new Vector3(.025f, 2.17f, .014f), industrialTrim, bay, false, CameraView.Overview);
                Beam("Stainless locking rod", new Vector3(x + .21f, .99f, -1.542f), new Vector3(x + .21f, 3.03f, -1.542f), .035f, metal, bay);
                Cube("Door locking handle", new Vector3(x + .09f, 1.66f, -1.57f), new Vector3(.25f, .05f, .06f), industrialTrim, bay, false, CameraView.Overview);
                // Three hinges per door sit on its -x edge, at heights 1.17, 1.90 and 2.63.
                for (int hinge = 0; hinge < 3; hinge++)
                    Cube("Door hinge", new Vector3(x - .43f, 1.17f + hinge * .73f, -1.55f), new Vector3(.12f, .18f, .07f), industrialTrim, bay, false, CameraView.Overview);
            }
            Cube("Electrical service cabinet", new Vector3(.58f, 1.98f, -1.52f), new Vector3(1.10f, 1.66f, .14f), industrialTrim, bay, false, CameraView.Overview);
            Cube("Service cabinet face", new Vector3(.58f, 1.98f, -1.60f), new Vector3(1.02f, 1.57f, .035f), industrialCladding, bay, false, CameraView.Overview);
            Cube("Cabinet small unlit display", new Vector3(.58f, 2.37f, -1.628f), new Vector3(.35f, .20f, .014f), industrialGlass, bay, false, CameraView.Overview);
            Cube("Electrical safety notice", new Vector3(1.72f, 2.36f, -1.478f), new Vector3(.25f, .32f, .018f), concrete, bay, false, CameraView.Overview);
            Cube("Cooling module casing", new Vector3(3.61f, 2.02f, 0), new Vector3(.5f, 2.27f, 2.54f), industrialTrim, bay, true, CameraView.Storage);
            for (int fan = 0; fan < 2; fan++)
            {
                float y = 1.45f + fan * 1.03f;
                // The scale is applied to the returned object after creation. Shadows are off for
                // the fans, unlike the container body and cooling casing.
                IndustrialMeshObject("Axial cooling fan and guard", industrialFan, new Vector3(3.88f, y, 0),
                    Quaternion.Euler(0, 90, 0), metal, bay, false).transform.localScale = Vector3.one * .95f;
                // One wire for each ring value from -3 to 3, so seven wires are centred on this
                // fan's height y.
                for (int ring = -3; ring <= 3; ring++)
                {
                    float z = ring * .13f;
                    // Fan finger guard wires trace a circle of radius .43 (.1849 = .43²), and each
                    // wire spans the chord at its height, so half-length = sqrt(.43² - z²); with
                    // ring steps of .13, z tops out at ±.39 and the outer wires get half-length ≈ .18.
                    // Max(0, ..) keeps Sqrt off a negative radicand if the spacing is widened past
                    // the radius.
                    float halfLength = Mathf.Sqrt(Mathf.Max(0, .1849f - z * z));
                    // The wires run along Z at x = 3.9, just outside the fan placed at x = 3.88,
                    // so they read as a guard in front of it.
                    Beam("Fan finger guard", new Vector3(3.9f, y + z, -halfLength), new Vector3(3.9f, y + z, halfLength), .018f, industrialTrim, bay);
                }
            }
            // Eight louvre slats climb .245 apart, from y = 1.11 to 2.825, beside the fans at z =
            // .99.
            for (int slat = 0; slat < 8; slat++)
                Cube("HVAC intake louvre", new Vector3(3.885f, 1.11f + slat * .245f, .99f), new Vector3(.03f, .067f, .36f), industrialCladding, bay, false, CameraView.Overview);
            // Eight roof seams are spaced .35 apart across the depth, from z = -1.22 to 1.23.
            for (int seam = 0; seam < 8; seam++)
                Cube("Container roof shallow seam", new Vector3(0, 3.427f, seam * .35f - 1.22f), new Vector3(6.72f, .035f, .035f), industrialCladding, bay, false, CameraView.Overview);
        }
        // This sits at z = 7.1 in storage space, past the bay row centred at z = 3.5.
        Transform pcs = Empty("Bidirectional PCS switchgear", new Vector3(0, 0, 7.1f), storage);
        Cube("PCS equipment plinth", new Vector3(0, .62f, 0), new Vector3(5.7f, .35f, 1.55f), concrete, pcs, false, CameraView.Overview);
        for (int i = 0; i < 4; i++)
        {
            // The four cabinets land at x = -2.02, -0.67, 0.68 and 2.03, which is 1.35 apart and
            // nearly centred on the plinth.
            float x = i * 1.35f - 2.02f;
            Cube("PCS cabinet", new Vector3(x, 1.87f, 0), new Vector3(1.23f, 2.22f, 1.19f), industrialCladding, pcs, true, CameraView.Storage);
            Cube("PCS inspection door", new Vector3(x, 1.91f, -.615f), new Vector3(1.08f, 2.05f, .035f), white, pcs, false, CameraView.Overview);
            Cube("PCS control recess", new Vector3(x, 2.27f, -.638f), new Vector3(.41f, .36f, .02f), industrialTrim, pcs, false, CameraView.Overview);
            for (int slot = 0; slot < 5; slot++)
                Cube("PCS ventilation slot", new Vector3(x, 1.08f + slot * .14f, -.64f), new Vector3(.78f, .035f, .02f), industrialTrim, pcs, false, CameraView.Overview);
        }
        // The 24.5 × 17 fence is slightly larger than the 23 × 16 apron, so it encloses the whole
        // pad.
        Fence(storage, Vector3.zero, 24.5f, 17f);
        CountIndustrialTriangles(storage);
    }

    /// <summary>
    /// Builds the masonry control building, with its windows, entrance, pitched roof, roof plant
    /// and status lights. It then adds the transformer compound, which depends on this call having
    /// ensured the materials.
    /// </summary>
    void BuildIndustrialControlCentre()
    {
        EnsureIndustrialMaterials();
        Transform control = Empty("GRID OPERATIONS / industrial control building", new Vector3(-1.5f, 0, 5), sceneRoot);
        Cube("Service building paved apron", new Vector3(0, .35f, 0), new Vector3(12.0f, .18f, 12.0f), concrete, control, false, CameraView.Overview);
        Cube("Concrete plinth and damp course", new Vector3(0, .63f, 0), new Vector3(9.62f, .38f, 7.16f), darkConcrete, control, false, CameraView.Overview);
        // Shadow casting is set straight on the renderer after creation, so this box casts shadows
        // whatever the helper's bool argument does.
        Cube("Rendered masonry control room", new Vector3(0, 2.48f, 0), new Vector3(9.32f, 3.45f, 6.82f), industrialCladding, control, false, CameraView.Overview).GetComponent<Renderer>().shadowCastingMode = ShadowCastingMode.On;
        Cube("Continuous eaves lintel", new Vector3(0, 4.17f, 0), new Vector3(9.53f, .17f, 7.04f), white, control, false, CameraView.Overview);
        // Each yaw turns the window's local -Z to face out from its wall: 0 on the front, 180 on
        // the back, 90 at x < 0 and -90 at x > 0. IndustrialWindow builds its layers along -Z.
        foreach (float x in new[] { -3.25f, -1.43f, 2.88f }) IndustrialWindow(control, new Vector3(x, 2.58f, -3.44f), 1.43f, 1.62f, 0);
        foreach (float x in new[] { -2.72f, -.81f, 1.11f, 3.02f }) IndustrialWindow(control, new Vector3(x, 2.58f, 3.44f), 1.44f, 1.62f, 180);
        foreach (int side in new[] { -1, 1 }) foreach (float z in new[] { -1.63f, 1.34f }) IndustrialWindow(control, new Vector3(side * 4.68f, 2.58f, z), 1.78f, 1.62f, side < 0 ? 90 : -90);
        Cube("Entrance door frame", new Vector3(.69f, 1.96f, -3.48f), new Vector3(1.31f, 2.39f, .12f), industrialTrim, control, false, CameraView.Overview);
        Cube("Insulated entrance door", new Vector3(.69f, 1.94f, -3.56f), new Vector3(1.12f, 2.20f, .055f), white, control, false, CameraView.Overview);
        Cube("Entrance vision panel", new Vector3(.69f, 2.45f, -3.595f), new Vector3(.69f, .62f, .02f), industrialGlass, control, false, CameraView.Overview);
        Beam("Entrance door pull", new Vector3(1.05f, 1.54f, -3.65f), new Vector3(1.05f, 1.99f, -3.65f), .035f, industrialTrim, control);
        Cube("Entrance top landing", new Vector3(.69f, .70f, -4.12f), new Vector3(2.33f, .25f, 1.24f), concrete, control, false, CameraView.Overview);
        Cube("Entrance lower tread", new Vector3(.69f, .48f, -4.96f), new Vector3(2.65f, .20f, .59f), concrete, control, false, CameraView.Overview);
        Cube("Thin folded metal entrance canopy", new Vector3(.69f, 3.38f, -4.02f), new Vector3(2.45f, .08f, 1.43f), industrialRoof, control, false, CameraView.Overview);
        for (int side = -1; side <= 1; side += 2)
        {
            float x = .69f + side * 1.07f;
            Beam("Landing handrail post", new Vector3(x, .73f, -4.54f), new Vector3(x, 1.62f, -4.54f), .043f, industrialTrim, control);
            Beam("Landing handrail", new Vector3(x, 1.62f, -4.54f), new Vector3(x, 1.62f, -3.52f), .043f, industrialTrim, control);
        }
        // The seam beams below rise from the eaves at y = 4.24 to the ridge at 4.95, so they trace
        // a gable above this mesh placed at 4.22.
        Mesh roof = BuildIndustrialRoof();
        IndustrialMeshObject("Low pitch standing seam roof", roof, new Vector3(0, 4.22f, 0), Quaternion.identity, industrialRoof, control, true);
        // Thirteen seams (0 through 12) step .628 apart, from z = -3.77 to about 3.766. Each seam
        // is drawn as two beams meeting at the ridge at x = 0.
        for (int seam = 0; seam <= 12; seam++)
        {
            float z = -3.77f + seam * .628f;
            Beam("Raised zinc roof seam", new Vector3(-4.96f, 4.24f, z), new Vector3(0, 4.95f, z), .028f, industrialRoof, control);
            Beam("Raised zinc roof seam", new Vector3(0, 4.95f, z), new Vector3(4.96f, 4.24f, z), .028f, industrialRoof, control);
        }
        for (int side = -1; side <= 1; side += 2)
        {
            Beam("Roof eaves gutter", new Vector3(side * 5.03f, 4.2f, -3.86f), new Vector3(side * 5.03f, 4.2f, 3.86f), .10f, industrialTrim, control);
            Beam("Rainwater downpipe", new Vector3(side * 4.79f, .67f, 3.49f), new Vector3(side * 4.79f, 4.15f, 3.49f), .068f, industrialTrim, control);
        }
        for (int side = -1; side <= 1; side += 2)
        for (int along = -1; along <= 1; along += 2)
        {
            float x = 3.54f + side * .82f, z = 2.44f + along * .6f;
            // The roof height under a pedestal falls by .14 per unit toward x = 5. For x = 4.36
            // this gives 4.22 + .64 × .14 ≈ 4.31, so the pedestal is about .30 tall.
            float roofY = 4.22f + (5f - x) * .14f;
            // 4.605 is the platform centre 4.66 less half its .11 thickness. Each pedestal
            // therefore spans from the roof surface to the platform underside, centred midway.
            Cube("Roof plant support pedestal", new Vector3(x, (roofY + 4.605f) * .5f, z), new Vector3(.14f, 4.605f - roofY, .18f), industrialTrim, control, false, CameraView.Overview);
        }
        Cube("Rear plant service platform", new Vector3(3.54f, 4.66f, 2.44f), new Vector3(2.05f, .11f, 1.58f), industrialTrim, control, false, CameraView.Overview);
        Cube("Roof air handling unit", new Vector3(3.53f, 5.02f, 2.43f), new Vector3(1.64f, .62f, 1.21f), industrialCladding, control, false, CameraView.Overview);
        for (int slat = 0; slat < 6; slat++)
            Cube("Air handler louvre", new Vector3(3.53f, 4.82f + slat * .073f, 1.80f), new Vector3(1.32f, .029f, .035f), industrialTrim, control, false, CameraView.Overview);
        Beam("Communications mast", new Vector3(-3.24f, 4.49f, 2.37f), new Vector3(-3.24f, 6.31f, 2.37f), .055f, industrialTrim, control);
        Beam("Communications dipole", new Vector3(-3.70f, 6.07f, 2.37f), new Vector3(-2.79f, 6.07f, 2.37f), .027f, industrialTrim, control);
        // The order of this array sets the lens order from top to bottom. The lenses sit at y =
        // 2.44, 2.27, 2.10 and 1.93, .17 apart.
        Material[] signals = { healthSignal, burstSignal, responseSignal, contractSignal };
        Cube("Operations indicator enclosure", new Vector3(1.87f, 2.19f, -3.51f), new Vector3(.36f, .7f, .13f), industrialTrim, control, false, CameraView.Overview);
        // The thin Y scale makes each lens a disc, and the 90° X turn stands it against the wall
        // facing -Z.
        for (int i = 0; i < signals.Length; i++)
            Cylinder("Small operations status lens", new Vector3(1.87f, 2.44f - i * .17f, -3.595f), new Vector3(.083f, .012f, .083f), signals[i], control, false, CameraView.Overview).transform.localRotation = Quaternion.Euler(90f, 0, 0);
        CountIndustrialTriangles(control);
        // This runs last and does not ensure the materials itself, so it relies on the call at the
        // top of this method.
        BuildIndustrialTransformer();
    }
    /// <summary>
    /// Builds one window under its own parent, with every layer offset toward local -Z so the yaw
    /// passed in decides which side of the wall it faces.
    /// </summary>
    void IndustrialWindow(Transform parent, Vector3 position, float width, float height, float yaw)
    {
        Transform window = Empty("Recessed framed window", position, parent);
        window.localRotation = Quaternion.Euler(0, yaw, 0);
        Cube("Window reveal shadow", new Vector3(0, 0, -.025f), new Vector3(width + .16f, height + .15f, .035f), industrialTrim, window, false, CameraView.Overview);
        Cube("Neutral reflective glazing", new Vector3(0, 0, -.054f), new Vector3(width, height, .025f), industrialGlass, window, false, CameraView.Overview);
        // With side at ±1, one pass draws the left and right jambs and the other the head and sill
        // frame, each at half the width or height.
        for (int side = -1; side <= 1; side += 2)
        {
            Cube("Window jamb", new Vector3(side * width * .5f, 0, -.08f), new Vector3(.057f, height + .08f, .07f), metal, window, false, CameraView.Overview);
            Cube("Window head and sill frame", new Vector3(0, side * height * .5f, -.08f), new Vector3(width + .07f, .053f, .07f), metal, window, false, CameraView.Overview);
        }
        Cube("Window centre mullion", new Vector3(0, 0, -.081f), new Vector3(.041f, height, .06f), metal, window, false, CameraView.Overview);
        // The sill hangs just below the glazing's lower edge, and it is wider and deeper than the
        // frame so it projects from the wall.
        Cube("Precast sill", new Vector3(0, -height * .5f - .064f, -.08f), new Vector3(width + .22f, .085f, .22f), concrete, window, false, CameraView.Overview);
    }

    /// <summary>
    /// Builds a fenced transformer compound under sceneRoot at z = 16, made of a containment pad, a
    /// tank with radiator banks, a conservator and three bushings.
    /// </summary>
    void BuildIndustrialTransformer()
    {
        Transform transformer = Empty("GRID / transformer and radiator bank", new Vector3(0, 0, 16), sceneRoot);
        Cube("Transformer spill containment", new Vector3(0, .51f, 0), new Vector3(6.6f, .38f, 5.9f), concrete, transformer, false, CameraView.Overview);
        Cube("Oil containment aggregate", new Vector3(0, .72f, 0), new Vector3(6.11f, .065f, 5.43f), gravel, transformer, false, CameraView.Overview);
        Cube("Transformer core tank", new Vector3(0, 1.97f, 0), new Vector3(3.12f, 2.18f, 2.31f), industrialCladding, transformer, false, CameraView.Overview).GetComponent<Renderer>().shadowCastingMode = ShadowCastingMode.On;
        Cube("Transformer tank bolted lid", new Vector3(0, 3.08f, 0), new Vector3(3.34f, .14f, 2.51f), industrialTrim, transformer, false, CameraView.Overview);
        for (int side = -1; side <= 1; side += 2)
        {
            // Each side gets eleven panels .21 apart, spanning z = -1.05 to 1.05, between the two
            // manifolds at y = 1.10 and 2.71.
            for (int rib = 0; rib < 11; rib++)
                Cube("Radiator cooling panel", new Vector3(side * 1.91f, 1.90f, rib * .21f - 1.05f), new Vector3(.73f, 1.74f, .064f), industrialTrim, transformer, false, CameraView.Overview);
            Beam("Radiator top manifold", new Vector3(side * 1.87f, 2.71f, -1.19f), new Vector3(side * 1.87f, 2.71f, 1.19f), .09f, industrialCladding, transformer);
            Beam("Radiator lower manifold", new Vector3(side * 1.87f, 1.10f, -1.19f), new Vector3(side * 1.87f, 1.10f, 1.19f), .09f, industrialCladding, transformer);
        }
        // The 90° turn about Z lays the vessel on its side, so its long axis runs along X above
        // the tank lid.
        Cylinder("Oil conservator vessel", new Vector3(0, 3.74f, .65f), new Vector3(.77f, 1.33f, .77f), industrialCladding, transformer, false, CameraView.Overview).transform.localRotation = Quaternion.Euler(0, 0, 90f);
        // The three bushings sit at x = -.95, 0 and .95. Each has five sheds stacked .17 apart
        // from y = 3.24, and a connector at 4.15 on top.
        for (int i = 0; i < 3; i++)
        {
            float x = i * .95f - .95f;
            Cylinder("Porcelain HV bushing", new Vector3(x, 3.62f, -.54f), new Vector3(.21f, .49f, .21f), industrialPorcelain, transformer, false, CameraView.Overview);
            for (int shed = 0; shed < 5; shed++)
                Cylinder("Bushing weather shed", new Vector3(x, 3.24f + shed * .17f, -.54f), new Vector3(.38f, .025f, .38f), industrialPorcelain, transformer, false, CameraView.Overview);
            Cube("HV terminal connector", new Vector3(x, 4.15f, -.54f), new Vector3(.16f, .12f, .22f), metal, transformer, false, CameraView.Overview);
        }
        Cube("Transformer rating plate", new Vector3(.66f, 2.13f, -1.17f), new Vector3(.53f, .36f, .02f), metal, transformer, false, CameraView.Overview);
        // The 7.5 × 7 fence encloses the 6.6 × 5.9 containment pad.
        Fence(transformer, Vector3.zero, 7.5f, 7);
        CountIndustrialTriangles(transformer);
    }

    /// <summary>
    /// Wraps MeshObject so that every industrial mesh part has its shadow casting set explicitly
    /// from the flag.
    /// </summary>
    GameObject IndustrialMeshObject(string name, Mesh mesh, Vector3 at, Quaternion rotation, Material material, Transform parent, bool shadows)
    {
        GameObject item = MeshObject(name, mesh, at, rotation, material, parent);
        item.GetComponent<MeshRenderer>().shadowCastingMode = shadows ? ShadowCastingMode.On : ShadowCastingMode.Off;
        return item;
    }
    /// <summary>
    /// Gives a mesh part a box collider fitted to its mesh and records which camera view selecting
    /// it should lead to. The object must already have a MeshFilter with a mesh assigned.
    /// </summary>
    void IndustrialPick(GameObject item, CameraView view)
    {
        // The mesh bounds are in the mesh's local space, as are BoxCollider center and size, so
        // the box follows the object's own rotation and scale.
        Bounds b = item.GetComponent<MeshFilter>().sharedMesh.bounds;
        BoxCollider pick = item.AddComponent<BoxCollider>();
        pick.center = b.center;
        pick.size = b.size;
        pickTargets[pick] = view;
    }
}
