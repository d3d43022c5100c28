/*
 * Builds three teaching models out of boxes, cylinders, beams and optional imported meshes: a wind
 * turbine, a solar module on its rack, and a battery storage enclosure. Each builder asks
 * ExplorationPart for a numbered part transform and parents that part's pieces to it, so the
 * pieces share that part's placement. Repeated pieces such as gear teeth, cells, fins and louvres
 * come from loops that space them by fixed pitches in part-local coordinates. The class also
 * exposes a triangle counter and creates a set of shared industrial materials once.
 */
using UnityEngine;

public sealed partial class EnergyIslandDemo : MonoBehaviour
{
    /// <summary>
    /// Creates parts 0 to 5 (rotor, drive shaft, gearbox, generator, converter, tower). It then
    /// builds a nacelle cover that bypasses ExplorationPart and gets its animation from a direct
    /// ExplorationAnimate call.
    /// </summary>
    private void ExplorationWind()
    {
        Transform rotor = ExplorationPart(0, new Vector3(0, 21.08f, -2.12f), new Vector3(-2.0f, 0.8f, -3.5f), new Vector3(0, .35f, 0), Quaternion.identity);
        // Relies on the motion entry for the rotor being the last one in explorationMotions right
        // after ExplorationPart(0, ...). The entry is copied, changed and stored back so the new
        // openScale reaches the list even if ExplorationMotion is a value type.
        ExplorationMotion rotorMotion = explorationMotions[explorationMotions.Count - 1]; rotorMotion.openScale = Vector3.one * .45f; explorationMotions[explorationMotions.Count - 1] = rotorMotion;
        // Imported meshes are optional; a missing Unity object converts to false, and the spinner
        // is then skipped.
        if (industrialSpinner) IndustrialMeshObject("Rotor spinner", industrialSpinner, Vector3.zero, Quaternion.identity, white, rotor, true);
        // Three arms placed 120 degrees apart with a 17 degree start give blade angles of 17, 137
        // and 257 degrees about the rotor's local Z axis. Each blade is parented to its own arm so
        // that one rotation orients it.
        if (industrialBlade) for (int i = 0; i < 3; i++) { Transform arm = Empty("Composite rotor airfoil", Vector3.zero, rotor); arm.localRotation = Quaternion.Euler(0, 0, 17 + i * 120); IndustrialMeshObject("Swept composite blade", industrialBlade, Vector3.zero, Quaternion.identity, white, arm, true); }

        Transform drive = ExplorationPart(1, new Vector3(0, 21.08f, -1.05f), new Vector3(-1.5f, 0.2f, -1.65f), new Vector3(0, .3f, 0), Quaternion.identity);
        ExplorationCylinder("Main low-speed shaft", Vector3.zero, new Vector3(.29f,.69f,.29f), metal, drive, true);
        for (int i = 0; i < 2; i++)
        {
            // With i = 0 and 1 this gives two bearings at z = -0.42 and z = 0.38. Each collar sits
            // 0.13 in front of its race.
            float z = -.42f + i * .8f;
            ExplorationCylinder("Bearing outer race", new Vector3(0,0,z), new Vector3(.59f,.12f,.59f), industrialTrim, drive, true);
            ExplorationCylinder("Bearing machined collar", new Vector3(0,0,z-.13f), new Vector3(.44f,.025f,.44f), metal, drive, true);
            ExplorationBox("Bearing pedestal", new Vector3(0,-.3f,z), new Vector3(.67f,.2f,.36f), industrialCladding, drive, false);
        }

        Transform gearbox = ExplorationPart(2, new Vector3(0,21.08f,.15f), new Vector3(0,1.25f,-.3f), new Vector3(0,.38f,0), Quaternion.identity);
        ExplorationBox("Gearbox base", new Vector3(0,-.4f,0), new Vector3(1.14f,.17f,1.19f), industrialTrim, gearbox, false);
        // side takes only -1 and +1, mirroring one cheek to x = -0.5 and one to x = 0.5.
        for (int side = -1; side <= 1; side += 2) ExplorationBox("Machined gearbox cheek", new Vector3(side*.5f,-.12f,0), new Vector3(.1f,.49f,1.07f), industrialCladding, gearbox, false);
        for (int i = 0; i < 3; i++)
        {
            // The middle gear (i = 1) sits at the origin and is raised 0.08. The outer gears sit
            // at x = -0.26, z = -0.34 and x = 0.26, z = 0.34, lowered to y = -0.08.
            Vector3 p = new Vector3((i-1)*.26f, i==1?.08f:-.08f, -.34f+i*.34f);
            // The middle gear has radius 0.3 and the outer ones 0.23. The web cylinder is scaled
            // to r*2 because the scale is a diameter.
            float r = i==1?.3f:.23f;
            ExplorationCylinder("Transmission gear web", p, new Vector3(r*2,.065f,r*2), metal, gearbox, true);
            ExplorationCylinder("Gear shaft boss", p, new Vector3(.15f,.13f,.15f), industrialTrim, gearbox, true);
            // Fourteen teeth per gear, so 42 boxes across the three gears.
            for (int notch = 0; notch < 14; notch++)
            {
                // Teeth are spaced 2π/14 (about 25.7 degrees) around a circle of radius r in the
                // local XY plane, centred on the gear. Each box is then rolled by the same angle
                // so it points outward.
                float angle = notch * Mathf.PI * 2 / 14; Vector3 q = p + new Vector3(Mathf.Cos(angle)*r, Mathf.Sin(angle)*r, 0);
                ExplorationBox("Gear tooth", q, new Vector3(.09f,.065f,.14f), metal, gearbox, false).transform.localRotation = Quaternion.Euler(0,0,angle*Mathf.Rad2Deg);
            }
        }

        Transform generator = ExplorationPart(3, new Vector3(0,21.08f,1.3f), new Vector3(1.8f,.7f,.95f), new Vector3(0,.36f,0), Quaternion.identity);
        ExplorationCylinder("Generator rotor", Vector3.zero, new Vector3(.42f,.52f,.42f), industrialTrim, generator, true);
        for (int i = 0; i < 12; i++)
        {
            // i*π/6 steps 30 degrees, giving twelve windings on radius 0.37 and twelve fins on
            // radius 0.48. Each of them is rolled to face outward like the gear teeth.
            float angle = i*Mathf.PI/6;
            ExplorationBox("Copper stator winding", new Vector3(Mathf.Cos(angle)*.37f, Mathf.Sin(angle)*.37f,0), new Vector3(.12f,.15f,.81f), explorationCopper, generator, false).transform.localRotation = Quaternion.Euler(0,0,angle*Mathf.Rad2Deg);
            ExplorationBox("Generator housing fin", new Vector3(Mathf.Cos(angle)*.48f, Mathf.Sin(angle)*.48f,.05f), new Vector3(.07f,.06f,.77f), industrialTrim, generator, false).transform.localRotation = Quaternion.Euler(0,0,angle*Mathf.Rad2Deg);
        }
        ExplorationCylinder("Generator end shield", new Vector3(0,0,.46f), new Vector3(.92f,.055f,.92f), industrialCladding, generator, true);
        ExplorationBox("Generator foot", new Vector3(0,-.46f,0), new Vector3(.89f,.16f,.86f), industrialTrim, generator, false);

        Transform converter = ExplorationPart(4, new Vector3(0,20.49f,.99f), new Vector3(.6f,-1.2f,-1.7f), new Vector3(0,.18f,0), Quaternion.identity);
        ExplorationBox("Converter equipment tray", Vector3.zero, new Vector3(1.24f,.09f,1.44f), industrialTrim, converter, false);
        ExplorationBox("Converter power board", new Vector3(0,.075f,0), new Vector3(1.04f,.035f,1.15f), explorationBoard, converter, false);
        for (int i = 0; i < 3; i++)
        {
            // Three columns at x = -0.36, 0 and 0.36. Each carries a module, a capacitor and a
            // busbar lined up front to back.
            float x = -.36f+i*.36f;
            ExplorationBox("Power semiconductor module", new Vector3(x,.17f,-.2f), new Vector3(.24f,.17f,.37f), explorationRubber, converter, false);
            ExplorationCylinder("DC link capacitor", new Vector3(x,.19f,.36f), new Vector3(.18f,.11f,.18f), metal, converter, false);
            ExplorationBox("Copper busbar", new Vector3(x,.285f,-.21f), new Vector3(.055f,.035f,.55f), explorationCopper, converter, false);
        }

        // The tower part passes zero vectors for both position arguments. Its pieces are therefore
        // placed in absolute heights inside the part, from the foundation at 0.48 up to the yaw
        // ring at 20.82.
        Transform tower = ExplorationPart(5, Vector3.zero, Vector3.zero, new Vector3(-.48f,20.7f,.3f), Quaternion.identity);
        // The imported tower mesh is turned -90 degrees about X to stand upright. It is skipped
        // entirely when industrialTower is missing.
        if (industrialTower) IndustrialMeshObject("Tapered steel tower", industrialTower, new Vector3(0,.77f,0), Quaternion.Euler(-90,0,0), white, tower, true);
        ExplorationCylinder("Concrete tower foundation", new Vector3(0,.48f,0), new Vector3(3.4f,.16f,3.4f), concrete, tower, false);
        ExplorationCylinder("Tower base flange", new Vector3(0,.7f,0), new Vector3(1.81f,.06f,1.81f), industrialTrim, tower, false);
        ExplorationCylinder("Yaw bearing ring", new Vector3(0,20.82f,0), new Vector3(1.3f,.08f,1.3f), industrialTrim, tower, false);
        // Two yaw motors, mirrored to x = -0.48 and x = 0.48 just under the yaw ring.
        for (int i=0;i<2;i++) ExplorationCylinder("Yaw drive motor", new Vector3(i==0?-.48f:.48f,20.64f,.3f), new Vector3(.22f,.2f,.22f), metal, tower, false);
        ExplorationBox("Tower service door", new Vector3(0,1.66f,-.79f), new Vector3(.44f,1.33f,.035f), industrialCladding, tower, false);

        // Parented straight to explorationRoot rather than created through ExplorationPart, so the
        // cover has no part index.
        Transform enclosure = Empty("Nacelle protective shell / independent cover", new Vector3(0,21.08f,.16f), explorationRoot);
        if (industrialNacelle) IndustrialMeshObject("Streamlined nacelle enclosure", industrialNacelle, Vector3.zero, Quaternion.identity, white, enclosure, true);
        for (int side=-1;side<=1;side+=2)
        {
            ExplorationBox("Nacelle cooling intake", new Vector3(side*.905f,.03f,.4f), new Vector3(.025f,.43f,1.2f), industrialTrim, enclosure, false);
            // Five louvres per side at z = -0.03, 0.18, 0.39, 0.60 and 0.81. They sit at x =
            // ±0.926, just outside the intake panel at ±0.905, so they show on its face.
            for(int i=0;i<5;i++) ExplorationBox("Intake louvre", new Vector3(side*.926f,.03f,i*.21f-.03f), new Vector3(.025f,.39f,.035f), industrialCladding, enclosure, false);
        }
        ExplorationBox("Nacelle roof hatch", new Vector3(0,.77f,.76f), new Vector3(.7f,.045f,.88f), industrialCladding, enclosure, false);
        // The cover is animated by this explicit call because it was not created through
        // ExplorationPart.
        ExplorationAnimate(enclosure, new Vector3(4.3f,2.1f,1.45f), Vector3.one, Quaternion.Euler(0,12,0));
    }

    /// <summary>
    /// Builds the module as layers that share one 22 degree tilt, with a tilted aluminium frame on
    /// an untilted rack, and an inverter.
    /// </summary>
    private void ExplorationSolar()
    {
        Quaternion tilt = Quaternion.Euler(22f,0,0);
        // normal is the panel's up direction after the tilt. Each layer is offset along it so the
        // stack stays square to the tilted surface.
        Vector3 normal = tilt*Vector3.up;
        Vector3 center = new Vector3(0,1.65f,0);

        // Layer centres step down along the normal: glass at 0.076, laminate at 0.043, cells at
        // 0.013 and rear sheet at -0.035. This keeps them in that order without overlapping.
        Transform glass = ExplorationPart(0, center+normal*.076f, normal*2.5f+new Vector3(-1.4f,0,0), Vector3.zero, tilt);
        ExplorationBox("Tempered front glass plate", Vector3.zero, new Vector3(2.29f,.032f,3.48f), explorationGlass, glass, true);

        Transform film = ExplorationPart(1, center+normal*.043f, normal*1.78f+new Vector3(-.65f,0,0), Vector3.zero, tilt);
        ExplorationBox("Encapsulation laminate", Vector3.zero, new Vector3(2.28f,.018f,3.47f), white, film, false);
        Transform cells = ExplorationPart(2, center+normal*.013f, normal*.95f+new Vector3(.2f,0,0), Vector3.zero, tilt);
        for(int row=0; row<4; row++)
            for(int column=0; column<6; column++)
            {
                // Subtracting 2.5 and 1.5 centres the 6 × 4 grid. Columns run from -0.9425 to
                // 0.9425 and rows from -1.299 to 1.299, and the 0.352 × 0.837 cells leave gaps of
                // 0.025 and 0.029.
                Vector3 p = new Vector3((column-2.5f)*.377f, 0, (row-1.5f)*.866f);
                ExplorationBox("Individual photovoltaic cell", p, new Vector3(.352f,.012f,.837f), explorationCell, cells, false);
            }

        Transform back = ExplorationPart(3, center-normal*.035f, new Vector3(.95f,-.05f,-.45f), new Vector3(0,-.03f,0), tilt);
        ExplorationBox("Insulating rear laminate", Vector3.zero, new Vector3(2.29f,.033f,3.48f), industrialCladding, back, false);
        ExplorationBox("Sealed junction box", new Vector3(0,-.13f,.92f), new Vector3(.46f,.18f,.31f), explorationRubber, back, false);
        Beam("Rear DC cable", new Vector3(0,-.19f,.94f), new Vector3(.65f,-.24f,1.54f), .036f, explorationRubber, back);

        Transform rack = ExplorationPart(4, Vector3.zero, new Vector3(1.8f,0,.5f), new Vector3(0,1.1f,0), Quaternion.identity);
        // The frame is an untilted child of the rack that carries the tilt itself. This lets it
        // line up with the tilted layers while the rack post, foot and beams stay level.
        Transform frame = Empty("Aluminium module frame", center, rack); frame.localRotation=tilt;
        // Long rails at x = ±1.17 and short rails at z = ±1.77 enclose the 2.29 × 3.48 glass with
        // a small margin.
        for(int side=-1; side<=1; side+=2) { ExplorationBox("Long anodised frame rail", new Vector3(side*1.17f,0,0), new Vector3(.06f,.11f,3.61f), solarRim, frame, false); ExplorationBox("Short anodised frame rail", new Vector3(0,0,side*1.77f), new Vector3(2.36f,.11f,.06f), solarRim, frame, false); }
        ExplorationBox("Galvanised rack post", new Vector3(0,1,.1f), new Vector3(.18f,1.3f,.18f), metal, rack, true);
        ExplorationBox("Concrete support foot", new Vector3(0,.49f,.1f), new Vector3(.8f,.15f,.8f), concrete, rack, false);
        Beam("Panel supporting cross member", new Vector3(-.97f,1.46f,.1f), new Vector3(.97f,1.46f,.1f), .085f, metal, rack);
        Beam("Rack brace", new Vector3(0,.58f,.1f), new Vector3(0,1.44f,-.91f), .068f, metal, rack);

        Transform inverter = ExplorationPart(5, new Vector3(-1.75f,1.05f,.66f), new Vector3(-1.35f,.2f,-1.1f), new Vector3(0,.28f,0), Quaternion.identity);
        ExplorationBox("Representative string inverter", Vector3.zero, new Vector3(.58f,.95f,.9f), industrialCladding, inverter, true);
        ExplorationBox("Inverter indicator panel", new Vector3(0,.15f,-.467f), new Vector3(.31f,.14f,.025f), industrialGlass, inverter, false);
        // Six fins from x = -0.23 to 0.23 in 0.092 steps on the inverter's rear face.
        for(int i=0;i<6;i++) ExplorationBox("Rear inverter cooling fin", new Vector3(-.23f+i*.092f,0,.48f), new Vector3(.025f,.77f,.14f), industrialTrim, inverter, false);
        ExplorationCylinder("DC input cable gland", new Vector3(-.13f,-.53f,0), new Vector3(.09f,.075f,.09f), explorationRubber, inverter, false);
        ExplorationCylinder("AC output cable gland", new Vector3(.13f,-.53f,0), new Vector3(.09f,.075f,.09f), explorationRubber, inverter, false);
    }

    /// <summary>
    /// Builds a container enclosure, battery racks, BMS panel, power conversion cabinet, HVAC unit
    /// and fire suppression kit as parts 0 to 5.
    /// </summary>
    private void ExplorationStorage()
    {
        Transform body = ExplorationPart(0, Vector3.zero, new Vector3(0,2.4f,4.1f), new Vector3(0,3.4f,-1.0f), Quaternion.identity);
        ExplorationBox("Enclosure floor", new Vector3(0,.79f,0), new Vector3(6.95f,.15f,2.94f), industrialTrim, body, false);
        ExplorationBox("Enclosure roof", new Vector3(0,3.36f,0), new Vector3(6.95f,.1f,2.94f), industrialCladding, body, true);
        for(int side=-1; side<=1; side+=2)
        {
            ExplorationBox("Thin steel side wall", new Vector3(0,2.04f,side*1.41f), new Vector3(6.85f,2.55f,.075f), industrialCladding, body, true);
            // Sixteen ribs per wall at a 0.405 pitch span x = -3.03 to 3.045. They sit at z =
            // ±1.463, just outside the wall's outer face at about ±1.4475.
            for(int i=0;i<16;i++) ExplorationBox("Pressed enclosure corrugation", new Vector3(-3.03f+i*.405f,2.04f,side*1.463f), new Vector3(.055f,2.32f,.035f), industrialCladding, body, false);
        }
        for(int end=-1; end<=1; end+=2)
        {
            ExplorationBox("Enclosure end wall", new Vector3(end*3.42f,2.04f,0), new Vector3(.075f,2.55f,2.81f), industrialCladding, body, false);
            for(int side=-1; side<=1; side+=2) ExplorationBox("Enclosure corner pillar", new Vector3(end*3.43f,2.04f,side*1.42f), new Vector3(.15f,2.62f,.15f), industrialTrim, body, false);
        }
        for(int i=0;i<2;i++)
        {
            // Two doors at x = -2.82 and -1.9. The locking rod and handle are offset 0.21 and 0.09
            // from each door centre.
            float x = -2.82f+i*.92f;
            ExplorationBox("Weathersealed access door", new Vector3(x,2.02f,-1.49f), new Vector3(.87f,2.16f,.045f), white, body, false);
            Beam("Access door locking rod", new Vector3(x+.21f,.99f,-1.54f), new Vector3(x+.21f,3.03f,-1.54f), .035f, metal, body);
            ExplorationBox("Door locking handle", new Vector3(x+.09f,1.66f,-1.57f), new Vector3(.25f,.05f,.06f), industrialTrim, body, false);
        }

        Transform modules = ExplorationPart(1, Vector3.zero, new Vector3(-1.6f,.25f,-2.1f), new Vector3(-.7f,1.9f,-.76f), Quaternion.identity);
        // Three racks at x = -2.48, -1.37 and -0.26, 1.11 apart. Each gets four corner rails from
        // the side and end sign loops.
        for(int rack=0; rack<3; rack++)
        {
            float x = -2.48f+rack*1.11f;
            for(int side=-1; side<=1; side+=2) for(int end=-1; end<=1; end+=2)
                ExplorationBox("Battery rack vertical rail", new Vector3(x+side*.46f,2.0f,end*.69f), new Vector3(.055f,2.38f,.055f), industrialTrim, modules, false);
            // Six levels, 0.345 apart, from y = 1.02 to 2.745. Each holds a shelf 0.12 below the
            // tray, the tray, eight cells with terminals, and a monitor, so the three racks add
            // 354 boxes.
            for(int level=0; level<6; level++)
            {
                float y = 1.02f+level*.345f;
                ExplorationBox("Battery rack shelf", new Vector3(x,y-.12f,0), new Vector3(.94f,.035f,1.43f), metal, modules, false);
                ExplorationBox("Battery module tray", new Vector3(x,y,-.04f), new Vector3(.87f,.225f,1.22f), explorationRubber, modules, false);
                // Four cells across x (-0.32 to about 0.313) and two along z (-0.37 and 0.28) per
                // tray.
                for(int i=0;i<4;i++) for(int end=0;end<2;end++)
                {
                    Vector3 cell = new Vector3(x-.32f+i*.211f,y+.07f,-.37f+end*.65f);
                    ExplorationBox("Individual prismatic battery cell", cell, new Vector3(.183f,.14f,.56f), metal, modules, false);
                    // The 0.083 lift places the terminal on the cell top: half the cell height
                    // (0.07) plus half the terminal height (about 0.0105).
                    ExplorationBox("Cell terminal / insulated busbar", cell+new Vector3(0,.083f,-.2f), new Vector3(.1f,.021f,.08f), explorationCopper, modules, false);
                }
                ExplorationBox("Rack module monitor", new Vector3(x,y,-.687f), new Vector3(.69f,.14f,.038f), explorationBoard, modules, false);
            }
        }

        Transform bms = ExplorationPart(2, new Vector3(1.06f,2.13f,-.81f), new Vector3(.7f,1.05f,-2.7f), new Vector3(0,.25f,0), Quaternion.identity);
        ExplorationBox("BMS equipment tray", Vector3.zero, new Vector3(.75f,1.2f,.12f), industrialTrim, bms, false);
        ExplorationBox("BMS controller board", new Vector3(0,0,-.087f), new Vector3(.65f,1.04f,.035f), explorationBoard, bms, false);
        // i % 2 picks the column (x = ±0.17) and integer i / 2 picks the row (y = 0.31 or -0.11),
        // making a 2 × 2 grid.
        for(int i=0;i<4;i++) ExplorationBox("BMS sensing and controller module", new Vector3(i%2==0?-.17f:.17f, .31f-(i/2)*.42f,-.13f), new Vector3(.19f,.19f,.055f), explorationRubber, bms, false);
        for(int i=0;i<5;i++) ExplorationBox("BMS isolated connector", new Vector3(-.25f+i*.125f,-.45f,-.16f), new Vector3(.07f,.085f,.085f), metal, bms, false);

        Transform pcs = ExplorationPart(3, new Vector3(2.37f,1.91f,.09f), new Vector3(1.65f,.15f,-1.85f), new Vector3(0,.33f,-.3f), Quaternion.identity);
        ExplorationBox("Representative PCS frame", Vector3.zero, new Vector3(1.1f,1.9f,1.05f), industrialTrim, pcs, true);
        ExplorationBox("PCS service panel", new Vector3(0,.09f,-.55f), new Vector3(.94f,1.65f,.045f), industrialCladding, pcs, false);
        ExplorationBox("PCS controls", new Vector3(0,.53f,-.579f), new Vector3(.37f,.22f,.026f), industrialGlass, pcs, false);
        for(int i=0;i<5;i++) ExplorationBox("PCS intake grille", new Vector3(0,-.65f+i*.115f,-.58f), new Vector3(.75f,.04f,.025f), explorationRubber, pcs, false);
        for(int side=-1; side<=1; side+=2) ExplorationBox("PCS power heat sink", new Vector3(side*.59f,0,.07f), new Vector3(.1f,1.32f,.74f), metal, pcs, false);

        Transform hvac = ExplorationPart(4, new Vector3(3.66f,2.02f,0), new Vector3(2.25f,.4f,1), new Vector3(.3f,.32f,0), Quaternion.identity);
        ExplorationBox("HVAC exterior casing", Vector3.zero, new Vector3(.5f,2.27f,2.54f), industrialTrim, hvac, true);
        // Fans sit at y = -0.56 and 0.47. The if covers only the fan mesh and its scaling, so the
        // guard bars below are still built when industrialFan is missing.
        for(int i=0;i<2;i++) { float y = -.56f+i*1.03f; if (industrialFan) IndustrialMeshObject("Cooling fan impeller", industrialFan, new Vector3(.28f,y,0), Quaternion.Euler(0,90,0), metal, hvac, false).transform.localScale=Vector3.one*.95f;
            // Each bar is a chord of a circle of radius 0.43 (0.1849 is 0.43 squared). For guardY
            // = 0, 0.17 and 0.34 the half-lengths are 0.43, about 0.395 and about 0.263. Max(0, …)
            // keeps the square root from seeing a negative value.
            for(int j=-2;j<=2;j++) { float guardY=j*.17f, guardZ=Mathf.Sqrt(Mathf.Max(0,.1849f-guardY*guardY)); Beam("Fan safety guard", new Vector3(.31f,y+guardY,-guardZ), new Vector3(.31f,y+guardY,guardZ), .021f, industrialCladding, hvac); } }
        for(int i=0;i<7;i++) ExplorationBox("HVAC intake louvre", new Vector3(.28f,-.9f+i*.27f,.99f), new Vector3(.025f,.065f,.35f), industrialCladding, hvac, false);

        // Two cylinders at x = 0 and 0.35 feed a riser from y = 0.58 to 1.35, which continues as a
        // manifold running to x = 5.45.
        Transform agent = ExplorationPart(5, new Vector3(-2.87f,1.8f,.85f), new Vector3(-2.5f,.55f,1.1f), new Vector3(0,.6f,0), Quaternion.identity);
        for(int i=0;i<2;i++)
        {
            float x = i*.35f;
            ExplorationCylinder("Suppression agent cylinder", new Vector3(x,-.1f,0), new Vector3(.24f,.52f,.24f), explorationFire, agent, false);
            ExplorationCylinder("Cylinder shut-off valve", new Vector3(x,.49f,0), new Vector3(.1f,.08f,.1f), metal, agent, false);
            ExplorationCylinder("Cylinder pressure gauge", new Vector3(x,.58f,-.085f), new Vector3(.12f,.021f,.12f), white, agent, true);
        }
        Beam("Suppression distribution pipe", new Vector3(0,.58f,0), new Vector3(0,1.35f,0), .05f, metal, agent);
        Beam("Ceiling suppression manifold", new Vector3(0,1.35f,0), new Vector3(5.45f,1.35f,0), .045f, metal, agent);
        for(int i=0;i<3;i++)
        {
            // Detectors and nozzles at x = 0.82, 2.60 and 4.38 stay within the manifold's span,
            // with each detector 0.27 in front of its nozzle.
            float x=.82f+i*1.78f;
            ExplorationCylinder("Smoke / thermal detector", new Vector3(x,1.2f,-.27f), new Vector3(.15f,.045f,.15f), white, agent, false);
            ExplorationCylinder("Suppression nozzle", new Vector3(x,1.25f,0), new Vector3(.08f,.04f,.08f), metal, agent, false);
        }
    }

    /// <summary>
    /// Returns industrialTriangles, a field read here but not updated in this code.
    /// </summary>
    public int IndustrialTriangleCount { get { return industrialTriangles; } }

    /// <summary>
    /// Creates the five industrial materials together, once. Any later call returns early.
    /// </summary>
    private void EnsureIndustrialMaterials()
    {
        // Only industrialCladding is checked. The other four fields are treated as present
        // whenever it exists, and all five are rebuilt together if it has been destroyed.
        if (industrialCladding) return;
        industrialCladding = MakeMaterial("Equipment powder coat / warm grey", new Color(.69f,.72f,.71f), .12f, .30f, 0f);
        industrialTrim = MakeMaterial("Anodised aluminium / graphite", new Color(.23f,.28f,.29f), .65f, .32f, 0f);
        industrialRoof = MakeMaterial("Standing seam zinc roof", new Color(.34f,.39f,.40f), .62f, .35f, 0f);
        industrialGlass = MakeMaterial("Neutral solar control glazing", new Color(.13f,.20f,.22f), 0, .85f, 0f);
        industrialPorcelain = MakeMaterial("Brown transformer porcelain", new Color(.31f,.24f,.19f), .03f, .48f, 0f);
    }
}
