/*
 * Blends facial shapes on a skinned mesh from two sources: a repeating blink timer and the local x
 * rotation of a second object. Start schedules eight timed calls that step blend shape num up
 * through 25, 50, 75 and 100 and back down to 0. Update reads the cube's x angle each frame and
 * turns on one of 25 tablet shapes, indices 0 to 24, clearing its neighbours. Both write to shape
 * num. Whenever the angle is above 0.5, Update resets num to 0 each frame before applying the
 * matching band.
 */
using FistVR;
using UnityEngine;

namespace PrineRen;

public class FacialExpressionCustom : MonoBehaviour
{
    //We pull the skinnedmeshrenderer from bottom. In my exprtesssion cube we have tablet with 25 blendshapes.
    public SkinnedMeshRenderer skin;
    //With that expressiion cube we will be able to rotate tablet.
    public GameObject fecube;

    //This int is used to tell which blend shape gets rotated.
    public int num;
    private bool blinked;
    private float nextTime;
    private float blendOne = 0f;
    private float blendSpeed = 100f;
    private float rate = 5f;

    //This is used for our invoke. So every 5 second we call our function.
    private void Start()
    {
        // Each call first fires at its start time and then every 5 seconds. The eight start times
        // are 0.02 seconds apart, so one full close and open runs from 5.02 to 5.16 seconds and
        // then repeats. The methods are found by their string names, so renaming one stops it
        // being called without any compile error.
        InvokeRepeating("blinkeyes25", 5.02f, 5f);
        InvokeRepeating("blinkeyes50", 5.04f, 5f);
        InvokeRepeating("blinkeyes75", 5.06f, 5f);
        InvokeRepeating("blinkeyes100", 5.08f, 5f);
        InvokeRepeating("openeyes0", 5.1f, 5f);
        InvokeRepeating("openeyes25", 5.12f, 5f);
        InvokeRepeating("openeyes50", 5.14f, 5f);
        InvokeRepeating("openeyes75", 5.16f, 5f);
    }
    /// <summary>
    /// The four blinkeyes methods raise shape num by 25 per call, reaching 100 at the fourth. They
    /// rely on the stagger set in Start for their order.
    /// </summary>
    public void blinkeyes25()
    {
        skin.SetBlendShapeWeight(num, 25f); //sets the blendshape
    }

    public void blinkeyes50()
    {
        skin.SetBlendShapeWeight(num, 50f); //sets the blendshape
    }

    public void blinkeyes75()
    {
        skin.SetBlendShapeWeight(num, 75f); //sets the blendshape
    }

    public void blinkeyes100()
    {
        
        skin.SetBlendShapeWeight(num, 100f); //sets the blendshape
    }

    /// <summary>
    /// The openeyes methods lower shape num back down: this one writes 75, and each later one
    /// writes 25 less, down to 0 in openeyes75.
    /// </summary>
    public void openeyes0()
    {
        skin.SetBlendShapeWeight(num, 75f); //sets the blendshape
    }

    public void openeyes25()
    {
        skin.SetBlendShapeWeight(num, 50f); //sets the blendshape
    }

    public void openeyes50()
    {
        skin.SetBlendShapeWeight(num, 25f); //sets the blendshape
    }

    public void openeyes75()
    {
        
        skin.SetBlendShapeWeight(num, 0f); //sets the blendshape
    }


    //This function is our tabletLoop. It loop threw 25 blendshpaes based of rotation on the fecube x axis.
    void Update()
    {
        // <= 0
        if (fecube.transform.localEulerAngles.x < 0.5f)
        {
            // Every frame that the angle is under 0.5, all 25 tablet shapes are cleared, so a cube
            // at rest shows none of them.
            skin.SetBlendShapeWeight(0, 0f);
            skin.SetBlendShapeWeight(1, 0f);
            skin.SetBlendShapeWeight(2, 0f);
            skin.SetBlendShapeWeight(3, 0f);
            skin.SetBlendShapeWeight(4, 0f);
            skin.SetBlendShapeWeight(5, 0f);
            skin.SetBlendShapeWeight(6, 0f);
            skin.SetBlendShapeWeight(7, 0f);
            skin.SetBlendShapeWeight(8, 0f);
            skin.SetBlendShapeWeight(9, 0f);
            skin.SetBlendShapeWeight(10, 0f);
            skin.SetBlendShapeWeight(11, 0f);
            skin.SetBlendShapeWeight(12, 0f);
            skin.SetBlendShapeWeight(13, 0f);
            skin.SetBlendShapeWeight(14, 0f);
            skin.SetBlendShapeWeight(15, 0f);
            skin.SetBlendShapeWeight(16, 0f);
            skin.SetBlendShapeWeight(17, 0f);
            skin.SetBlendShapeWeight(18, 0f);
            skin.SetBlendShapeWeight(19, 0f);
            skin.SetBlendShapeWeight(20, 0f);
            skin.SetBlendShapeWeight(21, 0f);
            skin.SetBlendShapeWeight(22, 0f);
            skin.SetBlendShapeWeight(23, 0f);
            skin.SetBlendShapeWeight(24, 0f);
            
           
        }
        // Exactly 0.5, and every other band edge such as 1.5 or 2.5, matches no branch, so the
        // weights from the last frame stay as they are. Unity reports localEulerAngles in the
        // range 0 to 360. Tilting the cube slightly below zero therefore gives about 359, which
        // passes this test but matches no band. In that case only shape num is zeroed.
        if (fecube.transform.localEulerAngles.x > 0.5f)
        {
            // This runs before the band checks, so if num is also the shape chosen by the band,
            // the band's write of 100 wins. Otherwise num stays at 0 for as long as the angle is
            // above 0.5, and the timed blink values last only until the next frame.
            skin.SetBlendShapeWeight(num, 0f);
            if (fecube.transform.localEulerAngles.x > 0.5f)
            {
                if (fecube.transform.localEulerAngles.x < 1.5f)
                {
                    // The first band, from 0.5 to 1.5 degrees, has no lower neighbour, so it sets
                    // shape 0 to 100 and clears only shape 1.
                    skin.SetBlendShapeWeight(0, 100f);
                    skin.SetBlendShapeWeight(1, 0f);
                }
            }
            if (fecube.transform.localEulerAngles.x > 1.5f)
            {
                if (fecube.transform.localEulerAngles.x < 2.5f)
                {
                    // Each band is one degree wide and centred on a whole angle k. It sets shape k
                    // minus 1 to 100 and zeroes shapes k minus 2 and k. Only those neighbours are
                    // cleared. If the angle skips more than one band between frames, an earlier
                    // shape stays at 100 until the angle drops under 0.5.
                    skin.SetBlendShapeWeight(0, 0f);
                    skin.SetBlendShapeWeight(1, 100f);
                    skin.SetBlendShapeWeight(2, 0f);
                   
                }
            }
            if (fecube.transform.localEulerAngles.x > 2.5f)
            {
                if (fecube.transform.localEulerAngles.x < 3.5f)
                {
                    skin.SetBlendShapeWeight(1, 0f);
                    skin.SetBlendShapeWeight(2, 100f);
                    skin.SetBlendShapeWeight(3, 0f);
                   
                }
            }
            if (fecube.transform.localEulerAngles.x > 3.5f)
            {
                if (fecube.transform.localEulerAngles.x < 4.5f)
                {
                    skin.SetBlendShapeWeight(2, 0f);
                    skin.SetBlendShapeWeight(3, 100f);
                    
                    skin.SetBlendShapeWeight(4, 0f);
                }
            }
            if (fecube.transform.localEulerAngles.x > 4.5f)
            {
                if (fecube.transform.localEulerAngles.x < 5.5f)
                {
                    skin.SetBlendShapeWeight(3, 0f);
                    skin.SetBlendShapeWeight(4, 100f);
                    
                    skin.SetBlendShapeWeight(5, 0f);
                }
            }
            //if<=5
            if (fecube.transform.localEulerAngles.x > 5.5f)
            { 
                if (fecube.transform.localEulerAngles.x < 6.5f)
                { 
                    skin.SetBlendShapeWeight(4, 0f);
                    // At an x angle of 6.0, this band (5.5 to 6.5) is the only one that matches.
                    // It gives shape 5 a weight of 100 and shapes 4 and 6 a weight of 0.
                    skin.SetBlendShapeWeight(5, 100f);
                    
                    skin.SetBlendShapeWeight(6, 0f);
                        
                }
            } 
            if (fecube.transform.localEulerAngles.x > 6.5f)
            { 
                if (fecube.transform.localEulerAngles.x < 7.5f)
                { 
                    skin.SetBlendShapeWeight(5, 0f);
                    skin.SetBlendShapeWeight(6, 100f);
                    
                    skin.SetBlendShapeWeight(7, 0f); 

                }
            } 
            if (fecube.transform.localEulerAngles.x > 7.5f)
            { 
                if (fecube.transform.localEulerAngles.x < 8.5f)
                { 
                    skin.SetBlendShapeWeight(6, 0f);
                    skin.SetBlendShapeWeight(7, 100f); 
                   
                    skin.SetBlendShapeWeight(8, 0f);
                    
                }
            }
            
            if (fecube.transform.localEulerAngles.x > 8.5f)
            { 
                if (fecube.transform.localEulerAngles.x < 9.5f)
                {
                    skin.SetBlendShapeWeight(7, 0f);
                    skin.SetBlendShapeWeight(8, 100f);
                    
                    skin.SetBlendShapeWeight(9, 0f); 
                }
            }
            //if <= 10
            if (fecube.transform.localEulerAngles.x > 9.5f)
            { 
                if (fecube.transform.localEulerAngles.x < 10.5f)
                { 
                    // At 10.0 degrees, shape 9 is shown. Moving to 11.0 then switches to shape 10,
                    // and the band's write of 0 clears shape 9 again.
                    skin.SetBlendShapeWeight(8, 0f);
                    skin.SetBlendShapeWeight(9, 100f);
                    
                    skin.SetBlendShapeWeight(10, 0f);
                    
                }
            }
            if (fecube.transform.localEulerAngles.x > 10.5f)
            { 
                if (fecube.transform.localEulerAngles.x < 11.5f)
                { 
                    skin.SetBlendShapeWeight(9, 0f);
                    skin.SetBlendShapeWeight(10, 100f);
                    
                    
                    skin.SetBlendShapeWeight(11, 0f);
                    
                }
            }
            if (fecube.transform.localEulerAngles.x > 11.5f)
            { 
                if (fecube.transform.localEulerAngles.x < 12.5f)
                { 
                    skin.SetBlendShapeWeight(10, 0f);
                    skin.SetBlendShapeWeight(11, 100f);
                    
                    skin.SetBlendShapeWeight(12, 0f);
                    
                }
            }
            if (fecube.transform.localEulerAngles.x > 12.5f)
            { 
                if (fecube.transform.localEulerAngles.x < 13.5f)
                { 
                    skin.SetBlendShapeWeight(11, 0f);
                    skin.SetBlendShapeWeight(12, 100f);
                    
                    skin.SetBlendShapeWeight(13, 0f);
                    
                }
            } 
            // if <=15
            if (fecube.transform.localEulerAngles.x > 13.5f)
            { 
                if (fecube.transform.localEulerAngles.x < 14.5f)
                { 
                    skin.SetBlendShapeWeight(12, 0f);
                    // The bands never overlap, because each pair of tests uses strict inequalities
                    // on shared edges, so at most one band writes in any frame.
                    skin.SetBlendShapeWeight(13, 100f);
                    
                    
                    skin.SetBlendShapeWeight(14, 0f);
                    
                }
            } 
            if (fecube.transform.localEulerAngles.x > 14.5f)
            { 
                if (fecube.transform.localEulerAngles.x < 15.5f)
                { 
                    skin.SetBlendShapeWeight(13, 0f);
                    skin.SetBlendShapeWeight(14, 100f);
                    
                    skin.SetBlendShapeWeight(15, 0f);
                    
                }
            }
            if (fecube.transform.localEulerAngles.x > 15.5f)
            { 
                if (fecube.transform.localEulerAngles.x < 16.5f)
                { 
                    skin.SetBlendShapeWeight(14, 0f );
                    skin.SetBlendShapeWeight(15, 100f);
                    skin.SetBlendShapeWeight(16, 0f);
                     
                }
            }
            if (fecube.transform.localEulerAngles.x > 16.5f)
            { 
                if (fecube.transform.localEulerAngles.x < 17.5f)
                { 
                    skin.SetBlendShapeWeight(15, 0f);
                    skin.SetBlendShapeWeight(16, 100f);
                    skin.SetBlendShapeWeight(17, 0f); 
                    
                }
            } 
            // if <=20
            if (fecube.transform.localEulerAngles.x > 17.5f)
            { 
                if (fecube.transform.localEulerAngles.x < 18.5f)
                { 
                    skin.SetBlendShapeWeight(16, 0f);
                    skin.SetBlendShapeWeight(17, 100f);
                    skin.SetBlendShapeWeight(18, 0f);

                }
            }
            if (fecube.transform.localEulerAngles.x > 18.5f)
            { 
                if (fecube.transform.localEulerAngles.x < 19.5f)
                { 
                    skin.SetBlendShapeWeight(17, 0f);
                    // Shape 18 follows the same rule as the earlier bands: the whole angle 19 maps
                    // to index 18.
                    skin.SetBlendShapeWeight(18, 100f);
                    skin.SetBlendShapeWeight(19, 0f); 
                    
                }
            }
            if (fecube.transform.localEulerAngles.x > 19.5f)
            { 
                if (fecube.transform.localEulerAngles.x < 20.5f)
                { 
                    skin.SetBlendShapeWeight(18, 0f);
                    skin.SetBlendShapeWeight(19, 100f);
                    skin.SetBlendShapeWeight(20, 0f); 
                   
                }
            }
            if (fecube.transform.localEulerAngles.x > 20.5f)
            { 
                if (fecube.transform.localEulerAngles.x < 21.5f)
                { 
                    skin.SetBlendShapeWeight(19, 0f);
                    skin.SetBlendShapeWeight(20, 100f);
                    
                    skin.SetBlendShapeWeight(21, 0f); 
                }
            }
            if (fecube.transform.localEulerAngles.x > 21.5f)
            { 
                if (fecube.transform.localEulerAngles.x < 22.5f)
                { 
                    skin.SetBlendShapeWeight(20, 0f);
                    skin.SetBlendShapeWeight(21, 100f);
                    
                    skin.SetBlendShapeWeight(22, 0f);
                    
                }
            }
            if (fecube.transform.localEulerAngles.x > 22.5f)
            { 
                if (fecube.transform.localEulerAngles.x < 23.5f)
                { 
                    skin.SetBlendShapeWeight(21, 0f);
                    skin.SetBlendShapeWeight(22, 100f);
                    
                    skin.SetBlendShapeWeight(23, 0f);
                    
                }
            }
            if (fecube.transform.localEulerAngles.x > 23.5f)
            { 
                if (fecube.transform.localEulerAngles.x < 24.5f)
                { 
                    skin.SetBlendShapeWeight(22, 0f);
                    skin.SetBlendShapeWeight(23, 100f);
                    skin.SetBlendShapeWeight(24, 0f);
                    
                }
            }
            // Above 25.5 degrees, no band matches. Shape 24 stays at whatever weight it last had
            // until the angle falls back into a band or below 0.5.
            if (fecube.transform.localEulerAngles.x > 24.5f)
            { 
                if (fecube.transform.localEulerAngles.x < 25.5f)
                { 
                    skin.SetBlendShapeWeight(23, 0f);
                    skin.SetBlendShapeWeight(24, 100f);
                    // This last band has no upper neighbour: the tablet's shapes end at 24.
                }
            }
        }
    }
}
