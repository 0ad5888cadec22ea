/*
 * Builds a new "Formation" game object from a data description and picks either a procedural or a
 * custom formation component. For procedural data, it attaches one shape, one filling, the
 * repetition and one alignment component, chosen from the data's enums, and stores each in the
 * formation's fields. Info is assigned last because the procedural setter passes the data on to
 * those components. The returned object only carries the components; enemies are spawned later,
 * when Init is called.
 */
using UnityEngine;


public class FormationFactory {
    
    public static GameObject Generate(Formation.Data data) {
        GameObject go = new GameObject("Formation");
        
        // Any type other than Procedural takes the custom path.
        if (data.type == Formation.Type.Procedural) {
            Procedural(go, data);
        }
        else {
            Custom(go, data);
        }
        
        return go;
    }
    
    private static void Custom(GameObject go, Formation.Data data) {
        go.AddComponent<CustomFormation>();
        CustomFormation customFormation = go.GetComponent<CustomFormation>();
        AddAlignment(go, customFormation, data);
        // Custom data already holds its own spots, so only an alignment component is attached
        // here.
        customFormation.Info = data;
    }
    
    public static void Procedural(GameObject go, Formation.Data data) {
        go.AddComponent<ProceduralFormation>();
        ProceduralFormation procedural = go.GetComponent<ProceduralFormation>();
        AddShape(go, procedural, data);
        AddFilling(go, procedural, data);
        AddRepetition(go, procedural, data);
        AddAlignment(go, procedural, data);
        // This must come after the Add calls, because the setter pushes the data into filling,
        // shape, repetition and alignment, and those fields are null until they are added.
        procedural.Info = data;
    }

    /// <summary>
    /// Each case adds the matching IAlignment component and stores it in formation.alignment. A
    /// value not listed here leaves alignment unset.
    /// </summary>
    private static void AddAlignment (GameObject go, Formation formation, Formation.Data data) {
        switch (data.alignment) {
            case Alignment.None : {
                go.AddComponent<NoAlignment>();
                formation.alignment = go.GetComponent<NoAlignment>();
                break;
            }
                case Alignment.Left: {
                go.AddComponent<Left>();
                formation.alignment = go.GetComponent<Left>();
                break;
            }
                case Alignment.Center: {
                go.AddComponent<Center>();
                formation.alignment = go.GetComponent<Center>();
                break;
            }
                case Alignment.Right: {
                go.AddComponent<Right>();
                formation.alignment = go.GetComponent<Right>();
                break;
            }
            default:
                break;
        }
    }

    /// <summary>
    /// A single Rep component handles every repetition value, and it reads the copy count later
    /// through Info.
    /// </summary>
    private static void AddRepetition (GameObject go, ProceduralFormation formation, Formation.Data data) {
        go.AddComponent<Rep>();
        formation.repetition = go.GetComponent<Rep>();
    }
    

    /// <summary>
    /// Maps each Shape value to its IShape component. A value not listed here leaves
    /// formation.shape null.
    /// </summary>
    private static void AddShape (GameObject go, ProceduralFormation formation, Formation.Data data) {
        switch (data.shape) {
            case Shape.Single : {
                go.AddComponent<Single>();
                formation.shape = go.GetComponent<Single>();
                break;
            }
                case Shape.Arrow : {
                go.AddComponent<Arrow>();
                formation.shape = go.GetComponent<Arrow>();
                
                break;
            }
            case Shape.Circle : {
                go.AddComponent<Circle>();
                formation.shape = go.GetComponent<Circle>();
                break;
            }
            case Shape.Rectangle : {
                go.AddComponent<Rectangle>();
                formation.shape = go.GetComponent<Rectangle>();
                break;
            }
            case Shape.Triangle : {
                go.AddComponent<Triangle>();
                formation.shape = go.GetComponent<Triangle>();
                break;
            }
            case Shape.Wavy : {
                go.AddComponent<Wavy>();
                formation.shape = go.GetComponent<Wavy>();
                break;
            }
            default:
                break;
        }
    }
    
    /// <summary>
    /// Maps each Filling value to its component: Column, Line and Cross alternate between two
    /// prefabs, Mixed picks one at random, and Uniform uses a single prefab.
    /// </summary>
    private static void AddFilling (GameObject go, ProceduralFormation formation, Formation.Data data) {
        switch (data.filling) {
            case Filling.Column : {
                go.AddComponent<Column>();
                formation.filling = go.GetComponent<Column>();
                break;
            }
            case Filling.Line : {
                go.AddComponent<Line>();
                formation.filling = go.GetComponent<Line>();
                break;
            }
            case Filling.Cross : {
                go.AddComponent<Cross>();
                formation.filling = go.GetComponent<Cross>();
                break;
            }
            case Filling.Mixed : {
                go.AddComponent<Mixed>();
                formation.filling = go.GetComponent<Mixed>();
                break;
            }
            case Filling.Uniform : {
                go.AddComponent<Uniform>();
                formation.filling = go.GetComponent<Uniform>();
                break;
            }
            default:
                break;
        }
    }
}
