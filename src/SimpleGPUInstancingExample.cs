/*
 * Spawns 1000 copies of Prefab in a small box at Awake, each with its own random color. Instancing
 * stays on for the shared material, and the colors come from per-renderer property blocks.
 */
using UnityEngine;

public class SimpleGPUInstancingExample : MonoBehaviour
{
    public Transform Prefab;
    public Material InstancedMaterial;

    private void Awake()
    {
        InstancedMaterial.enableInstancing = true;

        int range = 5;
        for (int i = 0; i < 1000; i++)
        {
            // The integer overload of Random.Range excludes the maximum, so x and z fall in -5..4
            // and y in 0..9.
            Transform trans = Instantiate(Prefab
                , new Vector3(Random.Range(-range, range)
                    , range + Random.Range(-range, range)
                    , Random.Range(-range, range))
                , Quaternion.identity);

            MaterialPropertyBlock block = new MaterialPropertyBlock();
            Color color = new Color(Random.Range(0.0F, 1.0F)
                , Random.Range(0.0F, 1.0F)
                , Random.Range(0.0F, 1.0F)
                );

            // A property block changes the color per renderer without creating a new material.
            block.SetColor("_Color", color);
            trans.GetComponent<MeshRenderer>().SetPropertyBlock(block);
        }
    }
}
