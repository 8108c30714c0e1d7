/*
 * Loads per-difficulty art from Resources and builds stages. GetBallMaterial and GetSkyboxMaterial
 * each return one material looked up by path. CreateStage instantiates the level prefab, then
 * reskins every MeshRenderer under it with the material set chosen from levelInfo.difficulty. Any
 * difficulty not matched, including Normal, uses the Normal assets. Each load is cast with as, so
 * a missing or wrongly typed asset gives null instead of throwing.
 */
using UnityEngine;

public class GameUtils : MonoBehaviour
{
    public static Material GetBallMaterial(int ballId)
    {
        // The id goes into the path without padding, so ballId 3 loads Player/Player3.
        return Resources.Load($"Player/Player{ballId}") as Material;
    }

    public static Material GetSkyboxMaterial(LevelInfo levelInfo)
    {
        switch (levelInfo.difficulty)
        {
            case Difficulty.Hard:
                return Resources.Load($"Material/SkyboxHard") as Material;
            case Difficulty.Expert:
                return Resources.Load($"Material/SkyboxExpert") as Material;
            case Difficulty.Normal:
            default:
                return Resources.Load($"Material/SkyboxNormal") as Material;
        }
    }

    public static GameObject CreateStage(LevelInfo levelInfo)
    {
        // D2 pads the level to at least two digits: level 7 loads Stage/Level07, while 123 stays
        // Stage/Level123. If the load returns null, Instantiate throws.
        GameObject prefab = Resources.Load($"Stage/Level{levelInfo.level:D2}") as GameObject;
        GameObject clone = Instantiate(prefab);

        // Find searches only direct children, so the prefab needs a child named container or the
        // .gameObject access throws.
        var container = clone.transform.Find("container").gameObject;

        Material baseMaterial;
        Material simpleMaterial;
        Material objectMaterial;
        Material flatMaterial;

        switch (levelInfo.difficulty)
        {
            case Difficulty.Hard:
                baseMaterial = Resources.Load("Material/Hard") as Material;
                simpleMaterial = Resources.Load("Material/HardSimple") as Material;
                objectMaterial = Resources.Load("Material/HardObject") as Material;
                flatMaterial = Resources.Load("Material/HardFlat") as Material;
                break;

            case Difficulty.Expert:
                baseMaterial = Resources.Load("Material/Expert") as Material;
                simpleMaterial = Resources.Load("Material/ExpertSimple") as Material;
                objectMaterial = Resources.Load("Material/ExpertObject") as Material;
                flatMaterial = Resources.Load("Material/ExpertFlat") as Material;
                // Only Expert turns the container, by -45 degrees about the vertical axis. Other
                // difficulties keep the prefab's rotation.
                container.transform.rotation = Quaternion.Euler(0, -45, 0);
                break;

            case Difficulty.Normal:
            default:
                baseMaterial = Resources.Load("Material/Normal") as Material;
                simpleMaterial = Resources.Load("Material/NormalSimple") as Material;
                objectMaterial = Resources.Load("Material/NormalObject") as Material;
                flatMaterial = Resources.Load("Material/NormalFlat") as Material;
                break;
        }

        // Renderers are matched by the names of the Normal materials the prefab was built with.
        // The first matching branch wins, and any other material is replaced by the base one.
        // Reading .material gives each renderer its own instance, whose name still contains the
        // source name, so Contains still matches.
        foreach (MeshRenderer meshRenderer in clone.GetComponentsInChildren<MeshRenderer>())
        {
            if (meshRenderer.material.name.Contains("NormalSimple"))
            {
                meshRenderer.material = simpleMaterial;
            }
            else if (meshRenderer.material.name.Contains("NormalObject"))
            {
                meshRenderer.material = objectMaterial;
            }
            else if (meshRenderer.material.name.Contains("NormalFlat"))
            {
                meshRenderer.material = flatMaterial;
            }
            else
            {
                meshRenderer.material = baseMaterial;
            }
        }
        return clone;
    }
}
