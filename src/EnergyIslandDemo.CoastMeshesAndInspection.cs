/*
 * Builds the procedural service-vessel deck and cabin meshes, and runs an equipment inspection
 * mode that swaps a picked wind, solar or storage unit for an animated exploded teaching assembly.
 * InspectEquipment finds the unit, hides it and every other unit of the same station, creates a
 * sibling assembly root, then either builds the parts or rebuilds them from geometry cached on the
 * first visit. SetEquipmentExploded sets the target pose and reframes the camera, and
 * TickEquipmentInspection moves each recorded motion toward that pose every frame.
 * EndEquipmentInspection restores the hidden renderers and colliders and the camera state saved on
 * entry.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

public sealed partial class EnergyIslandDemo : MonoBehaviour
{
    /// <summary>
    /// Builds the deck as a strip of six quads between seven stations: length gives each station's
    /// z and half its half-width, so the deck narrows to 0.06 at z = -3.7. The first stations are
    /// raised: ring 0 runs from y 0.60 to 0.43, ring 1 from 0.43 to 0.26, and the rest stay flat at
    /// 0.26, so neighbouring quads meet at the same height.
    /// </summary>
    private Mesh EnvVesselDeck()
    {
        float[] length =
        {
            -3.7f, -3.2f, -2.4f, -0.8f, 1.4f, 3.0f, 3.5f
        };

        float[] half =
        {
            0.06f, 0.5f, 1.15f, 1.35f, 1.33f, 1.25f, 1.23f
        };

        EnvMeshBuilder builder = new EnvMeshBuilder(1);
        // Stops one short of the array length because each quad joins station ring to station ring
        // + 1.
        for (int ring = 0; ring < length.Length - 1; ring++)
        {
            float y0 =
                0.26f
                + (ring < 2 ? (2 - ring) * 0.17f : 0.0f);
            float y1 =
                0.26f
                + (ring + 1 < 2 ? (1 - ring) * 0.17f : 0.0f);

            builder.Quad(
                new Vector3(-half[ring], y0, length[ring]),
                new Vector3(-half[ring + 1], y1, length[ring + 1]),
                new Vector3(half[ring + 1], y1, length[ring + 1]),
                new Vector3(half[ring], y0, length[ring]),
                0);
        }

        return EnvBuild("Tapered service vessel deck", builder);
    }

    /// <summary>
    /// Builds four sloped walls and a roof with no floor. The roof corners are inset from the deck
    /// corners, by 0.09 in x, 0.30 at the -z end and 0.10 at the +z end, so the -z wall leans the
    /// most.
    /// </summary>
    private Mesh EnvVesselCabin()
    {
        Vector3[] deck =
        {
            new Vector3(-0.95f, 0.28f, -0.65f),
            new Vector3(0.95f, 0.28f, -0.65f),
            new Vector3(0.95f, 0.28f, 1.65f),
            new Vector3(-0.95f, 0.28f, 1.65f)
        };

        Vector3[] roofPoint =
        {
            new Vector3(-0.86f, 1.58f, -0.35f),
            new Vector3(0.86f, 1.58f, -0.35f),
            new Vector3(0.86f, 1.58f, 1.55f),
            new Vector3(-0.86f, 1.58f, 1.55f)
        };

        EnvMeshBuilder builder = new EnvMeshBuilder(1);
        builder.Quad(deck[0], roofPoint[0], roofPoint[1], deck[1], 0);
        builder.Quad(deck[1], roofPoint[1], roofPoint[2], deck[2], 0);
        builder.Quad(deck[2], roofPoint[2], roofPoint[3], deck[3], 0);
        builder.Quad(deck[3], roofPoint[3], roofPoint[0], deck[0], 0);
        builder.Quad(roofPoint[0], roofPoint[3], roofPoint[2], roofPoint[1], 0);

        return EnvBuild("Raked wheelhouse shell", builder);
    }

    /// <summary>
    /// Parents with worldPositionStays false, so position, rotation and scale are all local to
    /// parent. Adds the mesh's triangles to the running envTriangles count, one triangle per three
    /// indices in each submesh; a submesh with 36 indices adds 12.
    /// </summary>
    private GameObject EnvObject(string label, Mesh mesh, Vector3 position, Quaternion rotation,
        Vector3 scale, Material[] materials, Transform parent, bool castsShadow)
    {
        GameObject go = new GameObject(label);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = position;
        go.transform.localRotation = rotation;
        go.transform.localScale = scale;

        MeshFilter filter = go.AddComponent<MeshFilter>();
        filter.sharedMesh = mesh;
        MeshRenderer renderer = go.AddComponent<MeshRenderer>();
        renderer.sharedMaterials = materials;
        renderer.shadowCastingMode = castsShadow
            ? ShadowCastingMode.On
            : ShadowCastingMode.Off;

        envTriangles += (int)mesh.GetIndexCount(0) / 3;
        for (int s = 1; s < mesh.subMeshCount; s++)
        {
            envTriangles += (int)mesh.GetIndexCount(s) / 3;
        }

        return go;
    }

    /// <summary>
    /// Copies the builder's lists into arrays, and each entry of builder.indices becomes one
    /// submesh in that order.
    /// </summary>
    private Mesh EnvBuild(string label, EnvMeshBuilder builder)
    {
        int[][] triangles = new int[builder.indices.Length][];
        for (int s = 0; s < triangles.Length; s++)
        {
            triangles[s] = builder.indices[s].ToArray();
        }

        return EnvMesh(label, builder.vertices.ToArray(), builder.uv.ToArray(), triangles);
    }

    /// <summary>
    /// subMeshCount must be set before SetTriangles, because SetTriangles rejects a submesh index
    /// beyond the current count. Normals are computed before tangents because tangents are derived
    /// from the normals and uv. Each mesh is added to ownedMeshes.
    /// </summary>
    private Mesh EnvMesh(string label, Vector3[] vertices, Vector2[] uv, int[][] triangles)
    {
        Mesh mesh = new Mesh { name = label };
        mesh.vertices = vertices;
        mesh.uv = uv;
        mesh.subMeshCount = triangles.Length;

        for (int s = 0; s < triangles.Length; s++)
        {
            mesh.SetTriangles(triangles[s], s);
        }

        mesh.RecalculateNormals();
        mesh.RecalculateTangents();
        mesh.RecalculateBounds();
        ownedMeshes.Add(mesh);
        return mesh;
    }

    /// <summary>
    /// Treats the mesh as rings of stride vertices whose first and last vertex form a seam pair,
    /// and gives both the same averaged normal so the seam is shaded smoothly; for stride 17, ring
    /// 2 pairs vertices 34 and 50. The mesh needs at least rings × stride vertices. Tangents are
    /// recomputed because the normals changed.
    /// </summary>
    private static void EnvCloseNormals(Mesh mesh, int stride, int rings)
    {
        Vector3[] normals = mesh.normals;
        for (int ring = 0; ring < rings; ring++)
        {
            int first = ring * stride;
            int last = first + stride - 1;
            Vector3 averaged = (normals[first] + normals[last]).normalized;
            normals[first] = averaged;
            normals[last] = averaged;
        }

        mesh.normals = normals;
        mesh.RecalculateTangents();
    }

    public bool InspectionActive { get; private set; }

    public bool EquipmentExploded { get; private set; }

    /// <summary>
    /// Six while active, matching the six part slots used by the name and world-point accessors.
    /// </summary>
    public int InspectionPartCount
    {
        get { return InspectionActive ? 6 : 0; }
    }

    public string InspectionPartName(int i)
    {
        if (!InspectionActive || i < 0 || i >= 6) return string.Empty;
        return explorationNames[InspectionStation][i];
    }

    /// <summary>
    /// Falls back to this component's position when inactive, when the index is outside 0–5 or when
    /// the part is missing or destroyed. Otherwise the part's local label anchor is converted to
    /// world space.
    /// </summary>
    public Vector3 InspectionPartWorldPoint(int i)
    {
        if (!InspectionActive || i < 0 || i >= 6 || !explorationParts[i])
        {
            return transform.position;
        }

        return explorationParts[i].TransformPoint(explorationAnchors[i]);
    }

    /// <summary>
    /// Station 0 is wind, 1 solar and 2 storage, as ExplorationMatches and ExplorationFrameCamera
    /// treat them.
    /// </summary>
    public void InspectEquipment(int station, Transform picked = null)
    {
        if (station < 0 || station > 2 || !sceneRoot) return;
        Transform target = ExplorationFindEquipment(station, picked);
        if (!target) return;
        // Picking the unit already shown does nothing, so its exploded state and blend are not
        // reset.
        if (InspectionActive && target == explorationSelected && station == InspectionStation) return;

        // The camera is saved only on entry from the normal view, so moving between units while
        // inspecting still returns to the view from before inspection.
        if (!InspectionActive)
        {
            explorationSavedFocus = goalFocus;
            explorationSavedYaw = goalYaw;
            explorationSavedPitch = goalPitch;
            explorationSavedDistance = goalDistance;
            explorationSavedView = activeView;
            explorationSavedViewText = activeViewText;
        }

        // The previous assembly is removed, and its hidden renderers and colliders restored,
        // before the new unit is hidden. If the order were reversed, the restore pass would also
        // turn the new unit's renderers back on.
        ExplorationRemoveCurrent();
        EnsureExplorationMaterials();
        explorationSelected = target;
        Renderer[] originals = target.GetComponentsInChildren<Renderer>(true);
        for (int i = 0; i < originals.Length; i++)
        {
            explorationHidden.Add(new ExplorationRendererState { renderer = originals[i], enabled = originals[i].enabled });
            originals[i].enabled = false;
        }
        ExplorationHideNeighbours(station, target);

        // The root is a sibling of the target with the same local pose, so the assembly sits
        // exactly where the hidden unit was.
        explorationRoot = Empty("Equipment teaching assembly", target.localPosition, target.parent);
        explorationRoot.localRotation = target.localRotation;
        explorationRoot.localScale = target.localScale;
        // InspectionStation is set before any parts are built because ExplorationPart looks up
        // part names with it.
        InspectionStation = station;
        InspectionActive = true;
        EquipmentExploded = false;
        explorationBlend = 0.0f;

        // A station built once is rebuilt from its cached combined meshes, and the builders run
        // only on its first visit.
        if (explorationGeometry[station] != null)
        {
            ExplorationRestoreGeometry(station);
        }
        else
        {
            if (station == 0) ExplorationWind();
            else if (station == 1) ExplorationSolar();
            else ExplorationStorage();
            ExplorationCacheGeometry(station);
        }

        ExplorationFrameCamera(false);
    }

    /// <summary>
    /// Only sets the target and reframes the camera; TickEquipmentInspection moves the parts.
    /// </summary>
    public void SetEquipmentExploded(bool value)
    {
        if (!InspectionActive) return;
        EquipmentExploded = value;
        ExplorationFrameCamera(value);
    }

    public void EndEquipmentInspection()
    {
        // Also runs when only a leftover root exists, so a stray assembly is still cleaned up.
        if (!InspectionActive && !explorationRoot) return;
        ExplorationRemoveCurrent();
        InspectionActive = false;
        EquipmentExploded = false;
        InspectionStation = -1;
        goalFocus = explorationSavedFocus;
        goalYaw = explorationSavedYaw;
        goalPitch = explorationSavedPitch;
        goalDistance = explorationSavedDistance;
        activeView = explorationSavedView;
        activeViewText = explorationSavedViewText;
    }

    /// <summary>
    /// Does nothing for a NaN, zero or negative dt.
    /// </summary>
    public void TickEquipmentInspection(float dt)
    {
        if (!InspectionActive || !explorationRoot || float.IsNaN(dt) || dt <= 0.0f) return;

        // dt is capped at 0.25 s, so one long frame moves the blend by at most 0.3625; at 1.45 per
        // second a full open takes about 0.69 s.
        explorationBlend = Mathf.MoveTowards(explorationBlend, EquipmentExploded ? 1.0f : 0.0f,
            Mathf.Min(dt, 0.25f) * 1.45f);
        // Smoothstep easing: a blend of 0.25 gives 0.15625 and 0.5 gives 0.5. MoveTowards keeps
        // the blend in 0–1, so the unclamped interpolations below never overshoot.
        float eased = explorationBlend * explorationBlend * (3.0f - 2.0f * explorationBlend);

        // Every part moves between its original component pose and its explicit exploded offset.
        for (int i = 0; i < explorationMotions.Count; i++)
        {
            ExplorationMotion motion = explorationMotions[i];
            if (!motion.transform) continue;
            motion.transform.localPosition = Vector3.LerpUnclamped(motion.home, motion.open, eased);
            motion.transform.localRotation = Quaternion.SlerpUnclamped(motion.homeRotation, motion.openRotation, eased);
            motion.transform.localScale = Vector3.LerpUnclamped(motion.homeScale, motion.openScale, eased);
        }
    }

    /// <summary>
    /// Walks up from the picked transform, itself included, to the nearest ancestor that matches
    /// the station, stopping at sceneRoot; IsChildOf rejects matches outside sceneRoot. Without a
    /// pick it uses the cached default, or else the first match in hierarchy order, which it
    /// caches. Returns null when nothing matches.
    /// </summary>
    private Transform ExplorationFindEquipment(int station, Transform picked)
    {
        for (Transform t = picked; t && t != sceneRoot; t = t.parent)
        {
            if (ExplorationMatches(t, station) && t.IsChildOf(sceneRoot)) return t;
        }

        if (explorationDefaults[station]) return explorationDefaults[station];
        Transform[] all = sceneRoot.GetComponentsInChildren<Transform>(true);
        for (int i = 0; i < all.Length; i++)
        {
            if (!ExplorationMatches(all[i], station)) continue;
            explorationDefaults[station] = all[i];
            return all[i];
        }

        return null;
    }

    /// <summary>
    /// Ordinal comparisons. Any station other than 0 or 1 is tested with the storage prefix.
    /// </summary>
    private static bool ExplorationMatches(Transform candidate, int station)
    {
        string name = candidate.name;
        if (station == 1) return name.Equals("PV module", System.StringComparison.Ordinal);
        if (station == 0) return name.StartsWith("WTG-", System.StringComparison.Ordinal);
        return name.StartsWith("BESS-", System.StringComparison.Ordinal);
    }

    private void ExplorationRemoveCurrent()
    {
        // Each renderer gets back the enabled value recorded when it was hidden; destroyed
        // renderers are skipped.
        for (int i = 0; i < explorationHidden.Count; i++)
        {
            if (explorationHidden[i].renderer) explorationHidden[i].renderer.enabled = explorationHidden[i].enabled;
        }
        explorationHidden.Clear();
        for (int i = 0; i < explorationHiddenColliders.Count; i++)
        {
            if (explorationHiddenColliders[i].collider) explorationHiddenColliders[i].collider.enabled = explorationHiddenColliders[i].enabled;
        }
        explorationHiddenColliders.Clear();

        // Hide first: Destroy only takes effect at the end of the frame.
        if (explorationRoot) { explorationRoot.gameObject.SetActive(false); Destroy(explorationRoot.gameObject); }
        explorationRoot = null;
        explorationSelected = null;
        explorationMotions.Clear();
        for (int i = 0; i < explorationParts.Length; i++) explorationParts[i] = null;
    }

    /// <summary>
    /// Hides the renderers and colliders of every other unit matching this station, recording each
    /// previous enabled value for ExplorationRemoveCurrent.
    /// </summary>
    private void ExplorationHideNeighbours(int station, Transform selected)
    {
        Transform[] all = sceneRoot.GetComponentsInChildren<Transform>(true);
        for (int i = 0; i < all.Length; i++)
        {
            if (all[i] == selected || !ExplorationMatches(all[i], station)) continue;
            Renderer[] renderers = all[i].GetComponentsInChildren<Renderer>(true);
            for (int j = 0; j < renderers.Length; j++)
            {
                explorationHidden.Add(new ExplorationRendererState { renderer = renderers[j], enabled = renderers[j].enabled });
                renderers[j].enabled = false;
            }
            Collider[] colliders = all[i].GetComponentsInChildren<Collider>(true);
            for (int j = 0; j < colliders.Length; j++)
            {
                explorationHiddenColliders.Add(new ExplorationColliderState { collider = colliders[j], enabled = colliders[j].enabled });
                colliders[j].enabled = false;
            }
        }
    }

    private void EnsureExplorationMaterials()
    {
        // explorationCopper marks all six materials as created, so they are made once and reused
        // for every assembly.
        if (explorationCopper) return;
        explorationCopper = MakeMaterial("Teaching assembly / copper conductors", new Color(0.49f, 0.29f, 0.16f), 0.68f, 0.36f, 0.0f);
        explorationBoard = MakeMaterial("Teaching assembly / circuit boards", new Color(0.10f, 0.22f, 0.15f), 0.06f, 0.22f, 0.0f);
        explorationRubber = MakeMaterial("Teaching assembly / dark insulation", new Color(0.075f, 0.085f, 0.085f), 0.0f, 0.16f, 0.0f);
        explorationGlass = MakeMaterial("Teaching assembly / solar front glass", new Color(0.048f, 0.088f, 0.120f), 0.03f, 0.92f, 0.0f);
        explorationCell = MakeMaterial("Teaching assembly / blue silicon cells", new Color(0.065f, 0.12f, 0.19f), 0.18f, 0.62f, 0.0f);
        explorationFire = MakeMaterial("Teaching assembly / fire suppression cylinder", new Color(0.49f, 0.20f, 0.14f), 0.08f, 0.28f, 0.0f);
    }

    /// <summary>
    /// Registers the group in part slot index with its label anchor. Its exploded pose is home plus
    /// openOffset, with the same rotation and unit scale.
    /// </summary>
    private Transform ExplorationPart(int index, Vector3 home, Vector3 openOffset, Vector3 labelAnchor, Quaternion rotation)
    {
        Transform part = Empty(explorationNames[InspectionStation][index], home, explorationRoot);
        part.localRotation = rotation;
        explorationParts[index] = part;
        explorationAnchors[index] = labelAnchor;
        ExplorationAnimate(part, openOffset, Vector3.one, rotation);
        return part;
    }

    /// <summary>
    /// The current local pose becomes the home pose, so the item must already be placed before this
    /// call.
    /// </summary>
    private void ExplorationAnimate(Transform item, Vector3 offset, Vector3 openScale, Quaternion openRotation)
    {
        explorationMotions.Add(new ExplorationMotion
        {
            transform = item,
            home = item.localPosition,
            open = item.localPosition + offset,
            homeRotation = item.localRotation,
            openRotation = openRotation,
            homeScale = item.localScale,
            openScale = openScale
        });
    }

    /// <summary>
    /// Focus points are in assembly-root space, so framing follows wherever the root sits. The
    /// exploded view pulls the camera back, for example wind from 11 to 17.5.
    /// </summary>
    private void ExplorationFrameCamera(bool open)
    {
        if (!explorationRoot) return;
        if (InspectionStation == 0)
        {
            goalFocus = explorationRoot.TransformPoint(new Vector3(0.0f, 21.25f, 0.2f));
            goalYaw = -38.0f; goalPitch = 19.0f; goalDistance = open ? 17.5f : 11.0f;
            activeView = CameraView.Wind; activeViewText = "齿轮箱型风机 · 教学拆解"; return;
        }
        if (InspectionStation == 1)
        {
            goalFocus = explorationRoot.TransformPoint(new Vector3(0.0f, open ? 2.8f : 1.5f, 0.0f));
            goalYaw = -27.0f; goalPitch = 37.0f; goalDistance = open ? 8.5f : 6.0f;
            activeView = CameraView.Solar; activeViewText = "光伏组件 · 教学拆解"; return;
        }
        goalFocus = explorationRoot.TransformPoint(new Vector3(0.3f, open ? 2.7f : 2.0f, open ? 0.4f : 0.0f));
        goalYaw = -34.0f; goalPitch = 25.0f; goalDistance = open ? 18.0f : 10.5f;
        activeView = CameraView.Storage; activeViewText = "电化学储能 · 教学拆解";
    }

    /// <summary>
    /// Turns the helper's shadow casting back on only when requested; it is off by default.
    /// </summary>
    private GameObject ExplorationBox(string label, Vector3 at, Vector3 size, Material material, Transform parent, bool shadow = false)
    {
        GameObject g = Cube(label, at, size, material, parent, false, CameraView.Overview);
        g.GetComponent<Renderer>().shadowCastingMode = shadow ? ShadowCastingMode.On : ShadowCastingMode.Off;
        return g;
    }

    /// <summary>
    /// A 90° X rotation turns a local Y axis onto local Z and replaces any rotation the helper set.
    /// </summary>
    private GameObject ExplorationCylinder(string label, Vector3 at, Vector3 size, Material material, Transform parent, bool alongShaft = false)
    {
        GameObject g = Cylinder(label, at, size, material, parent, false, CameraView.Overview);
        if (alongShaft) g.transform.localRotation = Quaternion.Euler(90.0f, 0.0f, 0.0f);
        return g;
    }

    // The first time a station is opened, each animated group is combined into one mesh per material
    // and cached; reopening attaches the same combined meshes to a freshly created group.
    private void ExplorationCacheGeometry(int station)
    {
        // One cached group per recorded motion, in motion order, so a restore recreates the
        // motions in the same order.
        ExplorationCachedGroup[] cached = new ExplorationCachedGroup[explorationMotions.Count];

        for (int m = 0; m < cached.Length; m++)
        {
            ExplorationMotion motion = explorationMotions[m];
            Transform group = motion.transform;
            int partIndex = -1;
            // Stays -1 for animated groups that are not one of the six labelled parts.
            for (int p = 0; p < 6; p++) if (explorationParts[p] == group) partIndex = p;

            Dictionary<Material, ExplorationCombine> batches = new Dictionary<Material, ExplorationCombine>();
            MeshFilter[] filters = group.GetComponentsInChildren<MeshFilter>(true);
            // Each child mesh is mapped from its own space through world into group space, so the
            // combined mesh can sit under the group with an identity transform.
            Matrix4x4 groupToLocal = group.worldToLocalMatrix;
            for (int f = 0; f < filters.Length; f++)
            {
                MeshFilter filter = filters[f];
                MeshRenderer renderer = filter.GetComponent<MeshRenderer>();
                if (!renderer || !filter.sharedMesh) continue;

                Material[] materials = renderer.sharedMaterials;
                for (int submesh = 0; submesh < filter.sharedMesh.subMeshCount; submesh++)
                {
                    // A renderer with fewer materials than submeshes reuses its last material for
                    // the extra submeshes.
                    Material material = materials[Mathf.Min(submesh, materials.Length - 1)];
                    ExplorationCombine batch;
                    if (!batches.TryGetValue(material, out batch))
                    {
                        batch = new ExplorationCombine();
                        batches.Add(material, batch);
                    }

                    batch.sources.Add(new CombineInstance
                    {
                        mesh = filter.sharedMesh,
                        subMeshIndex = submesh,
                        transform = groupToLocal * filter.transform.localToWorldMatrix
                    });
                    // The batch casts shadows if any of its sources did.
                    batch.castsShadow |= renderer.shadowCastingMode != ShadowCastingMode.Off;
                }
            }

            ExplorationCachedMesh[] geometry = new ExplorationCachedMesh[batches.Count];
            int g = 0;
            foreach (KeyValuePair<Material, ExplorationCombine> batch in batches)
            {
                Mesh mesh = new Mesh { name = "Teaching / " + station + " / " + group.name + " / " + batch.Key.name };
                // Merges everything into one submesh, applies each source matrix and skips
                // lightmap data. Only bounds are recomputed afterwards.
                mesh.CombineMeshes(batch.Value.sources.ToArray(), true, true, false);
                mesh.RecalculateBounds();
                ownedMeshes.Add(mesh);

                // Retained geometry is never edited after this point, so its vertex data can be released
                // from process memory after upload while its shared handle remains for future respawns.
                mesh.UploadMeshData(true);
                geometry[g++] = new ExplorationCachedMesh
                {
                    mesh = mesh,
                    material = batch.Key,
                    castsShadow = batch.Value.castsShadow
                };
            }

            // The stored pose keeps no reference to a group; ExplorationRestoreGeometry attaches a
            // new one.
            ExplorationMotion cachedPose = motion;
            cachedPose.transform = null;
            cached[m] = new ExplorationCachedGroup
            {
                name = group.name,
                partIndex = partIndex,
                pose = cachedPose,
                anchor = partIndex >= 0 ? explorationAnchors[partIndex] : Vector3.zero,
                geometry = geometry
            };

            // The generated children are destroyed; the group is shown again from the combined meshes.
            for (int c = group.childCount - 1; c >= 0; c--)
            {
                GameObject obj = group.GetChild(c).gameObject;
                obj.SetActive(false);
                Destroy(obj);
            }

            // Runs after the destroy loop, so the new combined-mesh children are not among those
            // destroyed.
            ExplorationDisplayGeometry(cached[m], group);
        }

        // From now on InspectEquipment takes the restore branch for this station.
        explorationGeometry[station] = cached;
    }

    /// <summary>
    /// Groups are recreated at their home pose, which is correct because InspectEquipment resets
    /// the blend to zero before restoring.
    /// </summary>
    private void ExplorationRestoreGeometry(int station)
    {
        foreach (ExplorationCachedGroup cached in explorationGeometry[station])
        {
            ExplorationMotion motion = cached.pose;
            Transform group = Empty(cached.name, motion.home, explorationRoot);
            group.localRotation = motion.homeRotation;
            group.localScale = motion.homeScale;
            motion.transform = group;
            explorationMotions.Add(motion);
            if (cached.partIndex >= 0)
            {
                explorationParts[cached.partIndex] = group;
                explorationAnchors[cached.partIndex] = cached.anchor;
            }
            ExplorationDisplayGeometry(cached, group);
        }
    }

    /// <summary>
    /// Each cached mesh is placed at the group's origin with identity rotation because its vertices
    /// are already in group space.
    /// </summary>
    private void ExplorationDisplayGeometry(ExplorationCachedGroup cached, Transform group)
    {
        for (int g = 0; g < cached.geometry.Length; g++)
        {
            ExplorationCachedMesh geometry = cached.geometry[g];
            IndustrialMeshObject("Teaching component surface", geometry.mesh, Vector3.zero,
                Quaternion.identity, geometry.material, group, geometry.castsShadow);
        }
    }
}
