/*
 * Switches the scene's look between material sets by copying textures from one set into three
 * shared materials. Awake replaces each set's materials with copies, and Start applies set 5.
 * IncrementAndSetMaterials advances to the next set, wrapping around, and shows a message carrying
 * that set's name.
 */
using UnityEngine;
using System.Collections.Generic;

public class MaterialXChanger : MonoBehaviour
{
    public List<MaterialSet> SceneMaterials = new List<MaterialSet>();

    public Transform GUIParent;
    public Transform MessagePrefab;

    public Material sharedMaterialScene;
    public Material sharedMaterialKrinkle;
    public Material sharedMaterialSky;
    private int currentMaterial;

    [System.Serializable]
    public class MaterialSet
    {
        public string name;
        public Material scene;
        public Material Krinkle;
        public Material sky;
        public Color fogColor;
    }

    void Awake()
    {
        foreach(MaterialSet curSet in SceneMaterials)
        {
            curSet.scene = new Material(curSet.scene);
            curSet.Krinkle = new Material(curSet.Krinkle);
            curSet.sky = new Material(curSet.sky);

        }
    }

    void Start()
    {
		// Index 5 needs at least six entries in SceneMaterials.
		setMaterials(5);
    }

    private void IncrementAndSetMaterials()
    {
        // With six sets, moving on from set 5 gives (5 + 1) % 6 = 0.
        setMaterials((currentMaterial + 1) % SceneMaterials.Count);
        Transform message = Instantiate(MessagePrefab) as Transform;
        message.parent = GUIParent;
        message.localPosition = new Vector3(0, 200f, 0);
        message.localScale = Vector3.one;
        message.FindChild("Title").GetComponent<UILabel>().text = SceneMaterials[currentMaterial].name;
        message.FindChild("Title2").GetComponent<UILabel>().text = SceneMaterials[currentMaterial].name;
    }

    void setMaterials(int which)
    {
        currentMaterial = which;

        // Only these textures are copied, so each shared material keeps its own shader and other
        // properties.
        sharedMaterialScene.SetTexture( "_LightmapTexture", SceneMaterials[currentMaterial].scene.GetTexture( "_LightmapTexture" ) );
        sharedMaterialKrinkle.SetTexture( "_MainTex", SceneMaterials[currentMaterial].Krinkle.GetTexture( "_MainTex" ) );
        sharedMaterialSky.SetTexture( "_MainTex", SceneMaterials[currentMaterial].sky.GetTexture( "_MainTex" ) );
    }
}
