/*
 * Base component for enemy formations, together with the data types they share. Spot holds a spawn
 * position, a prefab and the parity of its row and column, and fillings read that parity to choose
 * prefabs. Data describes one formation request. A subclass receives it through Info and turns it
 * into spawned enemies in Init, once an alignment has been assigned.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class Formation : MonoBehaviour {
    
    public enum Type {
        Procedural,
        Custom
    }
    
    [System.Serializable]
    public class Spot {
        
        public GameObject prefab;
        public Vector3 position;
        public Parity line;
        public Parity column;
        
        
        public Spot() {}
        
        
        public Spot (Vector3 position, int line, int column) {
            this.position = position;
            this.line = line % 2 == 0 ? Parity.Even : Parity.Odd;
            this.column = column % 2 == 0 ? Parity.Even : Parity.Odd;
        }
        
        
        public Spot Clone() {
            return new Spot() {
                prefab = this.prefab,
                position = this.position,
                line = this.line,
                column = this.column
            };
        }
    }
    
    [System.Serializable]
    public class Data {
        
        public string name;
        
        public Type type = Type.Procedural;
        
        private int count = 1;
        public int Count {
            // Custom data counts its stored spots, and procedural data uses its own count field.
            get { return type == Type.Procedural ? count : spots.Count; }
        }
        
        public Alignment alignment = Alignment.None;
        
        public Shape shape = Shape.Single;
        
        public Filling filling = Filling.Uniform;
        
        public Repetition repetition = Repetition.One;
        public int Repeat {
            // The number of copies of the shape is the repetition enum's integer value plus one.
            get { return (int)repetition + 1; }
        }
        
        public List<GameObject> prefabs;
        public List<Spot> spots;
        
        Bounds spawnBounds;
        public Bounds SpawnBounds {
            get {
                return spawnBounds;
            } set {
                this.spawnBounds = value;
            }
        }
        
        /// <summary>
        /// Scales a per-copy count by Repeat; for example, 6 with Repeat 2 gives 12.
        /// </summary>
        public int Total(int result) {
            return result * Repeat;
        }
        
        /// <summary>
        /// Makes a shallow copy: the prefabs and spots lists are the same list objects as in the
        /// original.
        /// </summary>
        public Data Clone() {
            return new Data () {
                name = this.name,
                type = this.type,
                count = this.count,
                alignment = this.alignment,
                spawnBounds = this.spawnBounds,
                shape = this.shape,
                filling = this.filling,
                repetition = this.repetition,
                prefabs = this.prefabs,
                spots = this.spots
            };
        }
        
        /// <summary>
        /// The shape InfoList methods use this to build variants that differ only in count.
        /// </summary>
        public Data Clone(int count) {
            Data info = Clone();
            info.count = count;
            return info;
        }
        
        public override string ToString () {
            return "Formation.Data = { " +
                "Count: " + count + ", " +
                "Shape: " + shape + ", " +
                "Filling: " + filling + ", " +
                "Alignment: " + alignment + ", " +
                "Repetition: " + repetition +
            " }";
        }
    }
    
    public IAlignment alignment;
    protected Data data;
    
    protected List<Spot> spots;
    
    public abstract Data Info { get; set; }
    
    
    public abstract List<GameObject> Init ();
}
