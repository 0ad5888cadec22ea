/*
 * Sends the data to the InfoList of the shape it names, which returns copies of the data at the
 * counts that shape allows. A shape not listed here gets an empty list.
 */
using UnityEngine;

using System.Collections.Generic;

public class ShapeFactory {
    
    public static List<Formation.Data> InfoList (Formation.Data info, int max) {
        switch(info.shape) {
            case Shape.Single : {
                return Single.InfoList(info, max);
            }
            case Shape.Arrow : {
                return Arrow.InfoList(info, max);
            }
            case Shape.Circle : {
                return Circle.InfoList(info, max);
            }
            case Shape.Rectangle : {
                return Rectangle.InfoList(info, max);
            }
            case Shape.Triangle : {
                return Triangle.InfoList(info, max);
            }
            case Shape.Wavy : {
                return Wavy.InfoList(info, max);
            }
            default :
                break;
        }
        // Only the default case reaches this line, because every listed case returns.
        return new List<Formation.Data>();
    }
}
