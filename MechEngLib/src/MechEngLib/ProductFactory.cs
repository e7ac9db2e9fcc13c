/*
 * Reads product definitions from JSON text and registers unit objects for them in a ProductStore.
 * GetProducts accepts either one product object or an array of them, and passes each one to
 * GetProduct. GetProduct reads the id, the name and the pmdt block, picks a branch from the TYPE
 * value in pmdt.misc, and builds the matching unit class. When pmdt.i is an array, one shared
 * index walks every per-configuration array in step and adds one unit per configuration key;
 * otherwise the values are read as scalars. Private helpers turn tokens into points, suspension
 * points, cable points, angle arrays and nullable numbers, and captureMiscDetails copies named
 * misc points into the store.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Newtonsoft.Json.Linq;
using System.Linq;

namespace MechEngLib
{
    public partial class ProductFactory : UnitFactory
    {
        /// <summary>
        /// These constants map readable names to the JSON keys read from each product and from its
        /// pmdt block; the point keys are single letters as they appear in the input.
        /// </summary>
        private const string ID = "id";
        private const string NAME = "name";
        private const string WEIGHT = "MASS";
        private const string LIMIT_FRONT = "LIMIT_FRONT";
        private const string LIMIT_REAR = "LIMIT_REAR";
        private const string TOP_REAR_POINT = "A";
        private const string BOTTOM_FRONT_POINT = "H";
        private const string BOTTOM_REAR_POINT = "B";
        private const string COG = "G";
        private const string SUSPENSION_POINT = "S";
        private const string COMPRESSION_LINK_POINT = "C";
        private const string ACOUSTIC_CENTER = "L";
        /// <summary>
        /// The pmdt key holds all geometry, mass and misc data for a product, and GetProduct
        /// requires it to be an object.
        /// </summary>
        private const string PMDT = "pmdt";
        /// <summary>
        /// The value under "i" decides the reading mode: an array lists configuration keys and
        /// makes every per-configuration value an array indexed in the same order, while a scalar
        /// means every value is read directly.
        /// </summary>
        private const string CONFIG_INDEX = "i";
        private const string Y_OFFSET = "Y_OFFSET";
        private const int NOT_A_NUMBER = -999;        

        /// <summary>
        /// Copies each child of the token, in order, into a new float array sized to the child
        /// count; for example [10, 20] becomes {10f, 20f}. The result is passed through unchanged
        /// as the frame's minimum or maximum angle list.
        /// </summary>
        private void CaptureAnglesForSingle(JToken jsonToken, out float[] angles)
        {
            int index = 0;
            int noOfItems = jsonToken.Count();
            angles = new float[noOfItems];
            foreach (JToken token in jsonToken.Children())
            {
                angles[index++] = token.Value<float>();
            }
        }

        /// <summary>
        /// Reads one suspension point from an object whose LIMIT, X and Y keys each hold a
        /// per-configuration array, taking element index from each. Any of the three keys that is
        /// missing leaves that field at the value from new SuspensionPoint().
        /// </summary>
        private void CaptureSuspensionPoints(JToken jsonToken, int index, out SuspensionPoint suspensionPoint)
        {
            JToken temp;
            suspensionPoint = new SuspensionPoint();
            // The token is cast to JObject, so this overload needs "suspensionPoints" to be an
            // object of arrays rather than an array of points.
            if (((JObject)jsonToken).TryGetValue("LIMIT", out temp))
                suspensionPoint.Limit = temp[index].Value<float>();
            if (((JObject)jsonToken).TryGetValue("X", out temp))
                suspensionPoint.Point.X = temp[index].Value<float>();
            if (((JObject)jsonToken).TryGetValue("Y", out temp))
                suspensionPoint.Point.Y = temp[index].Value<float>();
        }

        /// <summary>
        /// Per configuration, "suspensionPoints" holds one entry for each index of "i": a point
        /// object or an array of them.
        /// </summary>
        private void CaptureSuspensionPoints(JToken jsonToken, int index, out SuspensionPoint[] suspensionPoints)
        {
            // Selects the entry for this configuration and hands it to the overload below, which
            // accepts either a single point object or an array of point objects.
            CaptureSuspensionPoints(jsonToken[index], out suspensionPoints);
        }

        /// <summary>
        /// Builds an array of suspension points from either shape. A single object gives a
        /// one-element array. An array gives one point per element, each read from its LIMIT, X and
        /// Y keys.
        /// </summary>
        private void CaptureSuspensionPoints(JToken jsonToken, out SuspensionPoint[] suspensionPoints)
        {
            int index = 0;            
            if (jsonToken.Type == JTokenType.Object)
            {
                JToken temp = jsonToken.Value<JToken>("LIMIT");                
                suspensionPoints = new SuspensionPoint[1];
                suspensionPoints[0] = new SuspensionPoint();
                suspensionPoints[0].Limit = jsonToken.Value<float>("LIMIT");                                
                suspensionPoints[0].Point = GetPointF((JObject)jsonToken);               
            }
            else
            {
                int noOfItems = jsonToken.Count();
                // Every slot is filled with a fresh SuspensionPoint before the loop, so each
                // element can be assigned in place by position.
                suspensionPoints = new SuspensionPoint[noOfItems].Select(eachItem => new SuspensionPoint()).ToArray();
                foreach (JToken token in jsonToken.Children())
                {
                    suspensionPoints[index].Limit = token.Value<float>("LIMIT");
                    // The index advances only after the Point is set, so Limit and Point for one
                    // element go to the same slot.
                    suspensionPoints[index++].Point = GetPointF((JObject)token);
                }
            }
        }

        /// <summary>
        /// Fills a cable point from a token whose LIMIT, X and Y are per-configuration arrays,
        /// reading element index. A null token, for example when pmdt has no "CP", leaves the cable
        /// point at its defaults and does not throw.
        /// </summary>
        private void CaptureCablePoint(JToken jsonToken, int index, out CablePoint cablePoint)
        {
            cablePoint = new CablePoint();
            if (jsonToken != null)
            {                
                cablePoint.Limit = (float)jsonToken.Value<JArray>("LIMIT")[index];
                cablePoint.Point = GetPointF(jsonToken, index);
            }
        }

        /// <summary>
        /// Scalar form of the reader above: LIMIT, X and Y are plain numbers on one object, and a
        /// null token again gives a default cable point.
        /// </summary>
        private void CaptureCablePoint(JToken jsonToken, out CablePoint cablePoint)
        {
            cablePoint = new CablePoint();
            if (jsonToken != null)
            {                
                cablePoint.Limit = jsonToken.Value<float>("LIMIT");
                cablePoint.Point = GetPointF(jsonToken);
            }
        }

        /// <summary>
        /// The cast to JObject throws InvalidCastException when the token is an array or a value,
        /// so callers pass this only for scalar-mode points.
        /// </summary>
        private PointF GetPointF(JToken tokenPointF)
        {
            return GetPointF((JObject)tokenPointF);
        }

        private PointF GetPointF(JObject objPointF)
        {
            return new PointF(objPointF.Value<float>("X"), objPointF.Value<float>("Y"));
        }

        /// <summary>
        /// Reads the point of one configuration from an object whose X and Y keys are arrays; for
        /// example X [1, 2] and Y [3, 4] with index 1 give (2, 4).
        /// </summary>
        private PointF GetPointF(JToken pointFArray, int index)
        {
            return new PointF(pointFArray.Value<JToken>("X")[index].Value<float>(),
                                pointFArray.Value<JToken>("Y")[index].Value<float>()
                );
        }

        /// <summary>
        /// Returns null instead of throwing when the token is missing, is not an array, or is too
        /// short; for example [1.5] with index 1 gives null. This lets optional per-configuration
        /// values such as Y_OFFSET be absent.
        /// </summary>
        private float? GetFloatValue(JToken jArray, int index)
        {
            if (jArray != null && jArray.Type == JTokenType.Array && index < jArray.Count())
                return jArray[index].Value<float>();
            return null;
        }

        /// <summary>
        /// Integer twin of GetFloatValue, used for the optional front and rear angle limits, with
        /// the same null results for missing, non-array or short input.
        /// </summary>
        private int? GetIntValue(JToken jArray, int index)
        {
            if (jArray != null && jArray.Type == JTokenType.Array && index < jArray.Count())
                return jArray[index].Value<int>();
            return null;
        }

        /// <summary>
        /// Builds the sub unit for one configuration from per-configuration arrays, all read at
        /// indexOfItem. The ground-only form uses neither limits nor the top rear and bottom rear
        /// points, so those tokens may be absent for such products.
        /// </summary>
        private AcousticalSubUnit PrepAcousticalSubUnitFromGivenInput(string id, string name, JToken cog, JToken weight, JToken limitFront, JToken limitRear, JToken topRearPoint, JToken bottomRearPoint, JToken bottomFrontPoint, JToken acousticCenter, SuspensionPoint[] groundPoints, int indexOfItem, bool isGroundOnly = false)
        {
            if (isGroundOnly)
            {
                return new AcousticalSubUnit(id, name, GetPointF(cog, indexOfItem), (float)weight[indexOfItem],
                                    GetPointF(bottomFrontPoint, indexOfItem),
                                    GetPointF(acousticCenter, indexOfItem), groundPoints);
            }
            return new AcousticalSubUnit(id, name, GetPointF(cog, indexOfItem), (float)weight[indexOfItem], (float) limitFront[indexOfItem], (float) limitRear[indexOfItem],                                    
                                GetPointF(topRearPoint, indexOfItem),
                                GetPointF(bottomRearPoint, indexOfItem),
                                GetPointF(bottomFrontPoint, indexOfItem),                                                                                                                                       
                                GetPointF(acousticCenter, indexOfItem), groundPoints);
        }

        /// <summary>
        /// Parses the whole input first, so malformed JSON throws before anything is registered.
        /// Any top-level value other than an object or an array adds nothing.
        /// </summary>
        public override void GetProducts(string jsonInput, ProductStore products)
        {
            Console.WriteLine("Registering Products ");
            JToken jToken = JToken.Parse(jsonInput);
            if (jToken.Type == JTokenType.Array)
            {
                foreach (var item in ((JArray)jToken).Children())
                {
                    // Each array element must be an object because of the cast. An exception
                    // thrown for one product stops every product after it.
                    GetProduct((JObject)item, products);
                }
            }
            else if (jToken.Type == JTokenType.Object)
            {
                GetProduct((JObject)jToken, products);
            }
            Console.WriteLine();
            Console.WriteLine("Product Registration completed.");
        }

        /// <summary>
        /// Builds and registers the unit or units for one product. The order is: read type, gather
        /// pmdt tokens, build units per the type's branch, capture misc detail points, then
        /// register misc info and UI angles.
        /// </summary>
        private void GetProduct(JObject objInput, ProductStore products)
        {            
            _UnitType unitType = _UnitType.UNKNOWN;
            string id = objInput.Value<string>(ID);            
            string name = objInput.Value<string>(NAME);
            JObject pmdt = objInput.Value<JObject>(PMDT);
            Console.Write("---" + id);
            JToken misc;
            // A missing misc block leaves the type UNKNOWN, so the early return below guarantees
            // misc is present in every branch of the switch.
            if (pmdt.TryGetValue("misc", out misc))
            {
                unitType = (_UnitType)misc.Value<int>("TYPE");
            }

            if (unitType == _UnitType.UNKNOWN)
            {
                Console.WriteLine("Unknown Unit Type for product.");
                return;
            }

            HashSet<string> skipList = new HashSet<string>();
            skipList.Add("place_holder");
            if (skipList.Contains(id))
                Console.WriteLine("Skipped id : " + id);

            // These tokens are fetched once and may be null when a key is absent. Each branch
            // reads only the ones its unit class needs, as arrays or as scalars depending on
            // configIndex.
            JToken configIndex = pmdt.Value<JToken>(CONFIG_INDEX);            
            JToken weight = pmdt.Value<JToken>(WEIGHT);
            JToken limitFront = pmdt.Value<JToken>(LIMIT_FRONT);
            JToken limitRear = pmdt.Value<JToken>(LIMIT_REAR);
            JToken topRearPoint = pmdt.Value<JToken>(TOP_REAR_POINT);
            JToken bottomRearPoint = pmdt.Value<JToken>(BOTTOM_REAR_POINT);
            JToken bottomFrontPoint = pmdt.Value<JToken>(BOTTOM_FRONT_POINT);
            JToken topPoint = pmdt.Value<JToken>(COG);            
            JToken suspensionPoint = pmdt.Value<JToken>(SUSPENSION_POINT);
            SuspensionPoint[] sp;
            JToken cLinkPoint = null;
            JToken ATokenValue = null;
            JToken temp1;
            // This single counter is the position inside every per-configuration array; each loop
            // increments it once per configuration key, so all parallel arrays must have at least
            // as many elements as "i". For example, with i ["1","2"] and MASS [20, 25],
            // configuration "2" gets weight 25.
            int index = 0;

            // One specific id that is marked as a point source is rerouted to the non-sub branch,
            // so it is built as an AcousticalUnit.
            if (unitType == _UnitType.ACOUSTICAL_POINT_SOURCE && id == "SRX_922")
                unitType = _UnitType.ACOUSTICAL_NON_SUB;

            switch (unitType)
            {
                // Point sources are always read in scalar form and registered with a null
                // configuration key. Their suspension points may be a single object or an array.
                case _UnitType.ACOUSTICAL_POINT_SOURCE:
                    cLinkPoint = pmdt.Value<JToken>(ACOUSTIC_CENTER);
                    CaptureSuspensionPoints(pmdt.Value<JToken>("suspensionPoints"), out sp);
                    products.Add(new AcousticalPointSourceUnit(id, name, GetPointF((JObject)topPoint), (float)weight, (float)limitFront,
                        GetPointF((JObject)bottomFrontPoint), GetPointF((JObject)cLinkPoint), sp), null);
                    // The four TT_POINT entries are optional, and captureMiscDetails skips any
                    // that are absent from misc.
                    captureMiscDetails(id, products, "TT_POINT_FT", misc);
                    captureMiscDetails(id, products, "TT_POINT_FB", misc);
                    captureMiscDetails(id, products, "TT_POINT_RT", misc);
                    captureMiscDetails(id, products, "TT_POINT_RB", misc);

                    break;

                case _UnitType.ACOUSTICAL_SUB:
                case _UnitType.ACOUSTICAL_SUB_GROUND_ONLY:
                    // A center-suspension sub assumes "i" is an array. It reads only the front
                    // limit and uses neither the top rear nor the bottom rear points.
                    products.CaptureConfigInfo(id, pmdt);
                    cLinkPoint = pmdt.Value<JToken>(ACOUSTIC_CENTER);                    
                    if (((JObject)misc).TryGetValue("CENTER_SUSPENSION", out temp1))
                    {
                        foreach (string thisConfigIndex in configIndex.Values<string>())
                        {
                            CaptureSuspensionPoints(pmdt.Value<JToken>("suspensionPoints"), index, out sp);
                            products.Add(new AcousticalSubUnit(id, name, GetPointF(topPoint, index), (float)weight[index], (float)limitFront[index],
                                GetPointF(bottomFrontPoint, index),
                                GetPointF(cLinkPoint, index), sp)
                                , thisConfigIndex);
                            index++;
                        }
                        // CENTER_SUSPENSION is stored as a misc detail only in this branch; the
                        // detail captures after the if/else run for both kinds of sub.
                        captureMiscDetails(id, products, "CENTER_SUSPENSION", misc);
                    }
                    else
                    {
                        ATokenValue = pmdt.Value<JToken>(TOP_REAR_POINT);
                        
                        // In array mode each configuration is built through
                        // PrepAcousticalSubUnitFromGivenInput, which itself chooses the
                        // ground-only form from the flag.
                        if (configIndex.Type == JTokenType.Array)
                        {
                            foreach (string thisConfigIndex in configIndex.Values<string>())
                            {
                                CaptureSuspensionPoints(pmdt.Value<JToken>("suspensionPoints"), index, out sp);
                                products.Add(PrepAcousticalSubUnitFromGivenInput(id, name, topPoint, weight, limitFront, limitRear,
                                    ATokenValue, bottomRearPoint, bottomFrontPoint, cLinkPoint, sp, index, unitType == _UnitType.ACOUSTICAL_SUB_GROUND_ONLY),
                                        thisConfigIndex);
                                index++;
                            }
                        }
                        else
                        {
                            // Scalar mode picks between the ground-only and full constructors here
                            // and registers the unit with a null configuration key.
                            CaptureSuspensionPoints(pmdt.Value<JToken>("suspensionPoints"), out sp);
                            products.Add(unitType == _UnitType.ACOUSTICAL_SUB_GROUND_ONLY
                                ? new AcousticalSubUnit(id, name, GetPointF(topPoint), (float)weight,
                                    GetPointF(bottomFrontPoint), GetPointF(cLinkPoint), sp)
                                : new AcousticalSubUnit(id, name, GetPointF(topPoint), (float)weight, (float)limitFront,
                                (float)limitRear, GetPointF(ATokenValue), GetPointF(bottomRearPoint),
                                GetPointF(bottomFrontPoint),  GetPointF(cLinkPoint), sp), null);
                        }
                    }
                    captureMiscDetails(id, products, "OFFSET", misc);
                    captureMiscDetails(id, products, "CONNECTION_POINT", misc);
                    captureMiscDetails(id, products, "PULLBACK_POINT", misc);
                    captureMiscDetails(id, products, "TT_POINT_FT", misc);
                    captureMiscDetails(id, products, "TT_POINT_FB", misc);
                    captureMiscDetails(id, products, "TT_POINT_RT", misc);
                    captureMiscDetails(id, products, "TT_POINT_RB", misc);
                    break;

                case _UnitType.ACOUSTICAL_NON_SUB:
                    products.CaptureConfigInfo(id, pmdt);
                    cLinkPoint = pmdt.Value<JToken>(ACOUSTIC_CENTER);
                    ATokenValue = pmdt.Value<JToken>(TOP_REAR_POINT);
                    // Non-sub units carry no suspension points; they need the limits and all four
                    // reference points, either per configuration or as scalars.
                    if (configIndex.Type == JTokenType.Array)
                    {
                        foreach (string thisConfigIndex in configIndex.Values<string>())
                        {
                            products.Add(new AcousticalUnit(id, name, GetPointF(topPoint, index), (float)weight[index], (float)limitFront[index],
                                (float)limitRear[index], GetPointF(ATokenValue, index), GetPointF(bottomRearPoint, index),
                                GetPointF(bottomFrontPoint, index),  GetPointF(cLinkPoint, index)), thisConfigIndex);
                            index++;
                        }
                    }
                    else
                    {
                        products.Add(new AcousticalUnit(id, name, GetPointF(topPoint), (float)weight, (float)limitFront,
                                 (float)limitRear, GetPointF(ATokenValue), GetPointF(bottomRearPoint),
                                 GetPointF(bottomFrontPoint),  GetPointF(cLinkPoint)), null);
                    }
                    captureMiscDetails(id, products, "TT_POINT_FT", misc);
                    captureMiscDetails(id, products, "TT_POINT_FB", misc);
                    captureMiscDetails(id, products, "TT_POINT_RT", misc);
                    captureMiscDetails(id, products, "TT_POINT_RB", misc);
                    break;

                case _UnitType.MECHANICAL_FRAME:
                    // Check if the product is a dual mode option and then override
                    // the position value based on the passed config index.
                    bool dualMode = MEConstants.DUAL_MODE.Contains(id);
                    // Non-dual-mode frames always keep TOP, so they always become
                    // MechanicalFrameUnit. Only dual-mode ids ask the store for a position per
                    // configuration.
                    _Position position = _Position.TOP;

                    // The cable point comes from "CP" and may be absent; CaptureCablePoint then
                    // yields a default CablePoint.
                    cLinkPoint = pmdt.Value<JToken>("CP");
                    products.CaptureConfigInfo(id, pmdt);
                    ((JObject)misc).TryGetValue(Y_OFFSET, out JToken YOffset);
                    ((JObject)misc).TryGetValue("front_min", out JToken min_front_angle);
                    ((JObject)misc).TryGetValue("front_max", out JToken max_front_angle);
                    ((JObject)misc).TryGetValue("rear_min", out JToken min_rear_angle);
                    ((JObject)misc).TryGetValue("rear_max", out JToken max_rear_angle);
                    ((JObject)misc).TryGetValue("angle_max", out JToken max_angle);
                    ((JObject)misc).TryGetValue("angle_min", out JToken min_angle);

                    // The overall min and max angle lists stay null when misc lacks the key, and
                    // when present they are shared unchanged by every configuration of the frame.
                    float[] maxAngle = null;
                    float[] minAngle = null;
                    if (max_angle != null)
                    {
                        CaptureAnglesForSingle(max_angle, out maxAngle);
                    }
                    if (min_angle != null)
                    {
                        CaptureAnglesForSingle(min_angle, out minAngle);
                    }

                    // Only array and integer "i" values are handled. Any other type adds no unit,
                    // although CONNECTION_POINT and the later registration calls still run.
                    if (configIndex.Type == JTokenType.Array)
                    {                        
                        foreach (string thisConfigIndex in configIndex.Values<string>())
                        {
                            if (dualMode)
                            {
                                // int.Parse requires every configuration key of a dual-mode frame
                                // to be numeric, or it throws FormatException.
                                position = ProductStore.GetFramePosition(id, int.Parse(thisConfigIndex));
                            }
                            CaptureSuspensionPoints(pmdt.Value<JToken>("suspensionPoints"), index, out sp);

                            // A TOP position builds a frame with cable point and angle limits;
                            // BOTTOM builds an in-ground frame from mass, point G, Y offset and
                            // suspension points only. Any other position adds nothing for that
                            // key, but the index still advances.
                            if (position == _Position.TOP)
                            {
                                CaptureCablePoint(cLinkPoint, index, out CablePoint cablePoint);
                                products.Add(new MechanicalFrameUnit(id, name, GetPointF(topPoint, index), (float)weight[index], (float)limitFront[index],
                                    (float)limitRear[index], GetPointF(bottomRearPoint, index), GetPointF(bottomFrontPoint, index),
                                    GetFloatValue(YOffset, index),
                                    GetIntValue(min_front_angle, index),
                                    GetIntValue(max_front_angle, index),
                                    GetIntValue(min_rear_angle, index),
                                    GetIntValue(max_rear_angle, index), sp, cablePoint,
                                    minAngle, maxAngle), thisConfigIndex);
                            }
                            else if (position == _Position.BOTTOM)
                            {
                                products.Add(new MechanicalFrameInGroundUnit(id, name, (float)weight[index], GetPointF(topPoint, index), GetFloatValue(YOffset, index), sp), thisConfigIndex);
                            }
                            index++;
                        }
                    }
                    else if (configIndex.Type == JTokenType.Integer)
                    {
                        // Integer mode registers a single frame under the fixed key "1", passes no
                        // Y offset, and reads the angle limits as scalars; an absent key converts
                        // to a null int?.
                        CaptureCablePoint(cLinkPoint, out CablePoint cablePoint);
                        CaptureSuspensionPoints(pmdt.Value<JToken>("suspensionPoints"), out sp);
                        products.Add(new MechanicalFrameUnit(id, name, GetPointF(topPoint), (float)weight, (float)limitFront,
                            (float)limitRear, GetPointF(bottomRearPoint), GetPointF(bottomFrontPoint),
                            null,
                            (int?)min_front_angle,
                            (int?)max_front_angle,
                            (int?)min_rear_angle,
                            (int?)max_rear_angle, sp, cablePoint,
                            minAngle, maxAngle), "1");
                    }
                    captureMiscDetails(id, products, "CONNECTION_POINT", misc);
                    break;

                case _UnitType.MECHANICAL_BASEPLATE:
                    // Read before the branch but only used in array mode; the angle is negated for
                    // each configuration, so ROOSTER_ANGLE [5, 10] gives -10 for the second key.
                    JArray angle = misc.Value<JArray>("ROOSTER_ANGLE");
                    products.CaptureConfigInfo(id, pmdt);
                    ATokenValue = pmdt.Value<JToken>(TOP_REAR_POINT);
                    // An array "i" gives a per-configuration base plate. A scalar "i" builds a
                    // single unit with rooster angle 0, and ROOSTER_ANGLE is not read there.
                    if (configIndex.Type == JTokenType.Array)
                    {
                        foreach (string thisConfigIndex in configIndex.Values<string>())
                        {
                            CaptureSuspensionPoints(pmdt.Value<JToken>("suspensionPoints"), index, out sp);
                            products.Add(new MechanicalBasePlateUnit(id, name, GetPointF(topPoint, index), (float)weight[index], GetPointF(ATokenValue, index),
                                GetPointF(bottomFrontPoint, index), sp, -(float)angle[index]), thisConfigIndex);
                            index++;
                        }
                    }
                    else
                    {
                        CaptureSuspensionPoints(pmdt.Value<JToken>("suspensionPoints"), out sp);
                        // Scalar mode registers under the string value of "i" itself rather than a
                        // null key.
                        products.Add(new MechanicalBasePlateUnit(id, name, GetPointF((JObject)topPoint), (float)weight,  GetPointF((JObject)ATokenValue),                            
                            GetPointF((JObject)bottomFrontPoint), sp, 
                            0.0f
                            ), configIndex.Value<string>());
                    }
                    break;

                case _UnitType.MECHANICAL_SUSPENSION_BAR:
                    // The boolean from CaptureConfigInfo picks per-configuration or scalar reading
                    // here, instead of the type of "i". Only the first suspension point of each
                    // configuration is passed on.
                    if(products.CaptureConfigInfo(id, pmdt))
                    {
                        foreach (var indexVal in configIndex.Values<string>())
                        {
                            CaptureSuspensionPoints(pmdt.Value<JToken>("suspensionPoints"), index, out sp);
                            products.Add(new MechanicalSuspensionBarUnit(id, name, GetPointF(topPoint, index), (float)weight[index],
                                (float)limitRear[index],
                                sp[0],
                                GetPointF(bottomRearPoint, index)), indexVal);
                            index++;
                        }
                    }
                    else
                    {
                        CaptureSuspensionPoints(pmdt.Value<JToken>("suspensionPoints"), out sp);
                        products.Add(new MechanicalSuspensionBarUnit(id, name, GetPointF((JObject)topPoint), (float)weight, (float)limitRear, 
                            sp[0],
                            GetPointF((JObject)bottomRearPoint)), null);
                    }
                    break;

                case _UnitType.MECHANICAL_GROUND:
                    // Ground units choose their mode from the same CaptureConfigInfo result and
                    // keep the whole suspension point array.
                    if (products.CaptureConfigInfo(id, pmdt))
                    {
                        foreach (var indexVal in configIndex.Values<string>())
                        {
                            CaptureSuspensionPoints(pmdt.Value<JToken>("suspensionPoints"), index, out sp);
                            products.Add(new MechanicalGroundUnit(id, name, GetPointF(topPoint, index), (float)weight[index], GetPointF(bottomFrontPoint, index), sp), indexVal);
                            index++;
                        }
                    }
                    else
                    {
                        CaptureSuspensionPoints(pmdt.Value<JToken>("suspensionPoints"), out sp);
                        products.Add(new MechanicalGroundUnit(id, name, GetPointF((JObject)topPoint), (float)weight,
                            GetPointF((JObject)bottomFrontPoint), sp), null);
                    }
                    break;

                case _UnitType.MECHANICAL_PULLBACK:
                    // Point A falls back to the "suspensionPoints" token when "A" is absent, so
                    // that token must carry X and Y in the shape the later GetPointF call expects.
                    ATokenValue = pmdt.Value<JToken>("A");
                    if(ATokenValue == null)
                    {
                        ATokenValue = pmdt.Value<JToken>("suspensionPoints");
                    }
                    products.CaptureConfigInfo(id, pmdt);                    
                    // Ids containing either substring always take scalar form with a zero front
                    // limit, even when "i" is an array. They prefer the "S" token for the
                    // suspension point and fall back to an empty SuspensionPoint.
                    if (id.Contains("LH") || id.Contains("SRX"))
                    {
                        if (suspensionPoint != null)
                        {
                            CaptureSuspensionPoints(suspensionPoint, out sp);
                            products.Add(new MechanicalPullBackUnit(id, name, GetPointF((JObject)topPoint), (float)0.0, (float)limitRear,
                                (float)weight, GetPointF((JObject)ATokenValue), sp[0]), null);
                        }
                        else
                        {
                            products.Add(new MechanicalPullBackUnit(id, name, GetPointF((JObject)topPoint), (float)0.0, (float)limitRear,
                                (float)weight, GetPointF((JObject)ATokenValue), new SuspensionPoint()), null);
                        }
                    }
                    else if (configIndex.Type == JTokenType.Array)
                    {
                        foreach (var indexVal in configIndex.Values<string>())
                        {
                            CaptureSuspensionPoints(pmdt.Value<JToken>("suspensionPoints"), index, out SuspensionPoint pp);
                            products.Add(new MechanicalPullBackUnit(id, name, GetPointF(topPoint, index),
                                (float)limitFront[index], (float)limitRear[index], (float)weight[index], GetPointF(ATokenValue, index),
                                pp), indexVal);
                            index++;
                        }
                    }
                    else if (pmdt.Value<JToken>("suspensionPoints") != null)
                    {
                        CaptureSuspensionPoints(pmdt.Value<JToken>("suspensionPoints"), out sp);
                        products.Add(new MechanicalPullBackUnit(id, name, GetPointF((JObject)topPoint), (float)limitFront,
                            (float)limitRear, (float)weight, GetPointF((JObject)ATokenValue), sp[0]), null);
                    }
                    else if (suspensionPoint != null)
                    {
                        CaptureSuspensionPoints(suspensionPoint, out sp);
                        products.Add(new MechanicalPullBackUnit(id, name, GetPointF((JObject)topPoint), (float)limitFront,
                            (float)limitRear, (float)weight, GetPointF((JObject)ATokenValue), sp[0]), null);
                    }
                    else
                    {
                        products.Add(new MechanicalPullBackUnit(id, name, GetPointF((JObject)topPoint), (float)limitFront,
                            (float)limitRear, (float)weight, GetPointF((JObject)ATokenValue), new SuspensionPoint()), null);
                    }
                    break;

                case _UnitType.MECHANICAL_ADAPTER:
                    // Adapters are always read per configuration, so "i" must be an array. The
                    // suspension point token supplies both the SuspensionPoint and a separate
                    // point built from its X and Y arrays at the same index.
                    products.CaptureConfigInfo(id, pmdt);
                    ATokenValue = pmdt.Value<JToken>("A");
                    JToken temp2 = pmdt.Value<JToken>("suspensionPoints");
                    foreach (var indexVal in configIndex.Values<string>())
                    {
                        CaptureSuspensionPoints(pmdt.Value<JToken>("suspensionPoints"), index, out SuspensionPoint pp);
                        products.Add(new MechanicalAdapterUnit(id, name, GetPointF(topPoint, index),
                            (float)weight[index], (float)limitFront[index], (float)limitRear[index],
                            GetPointF(ATokenValue, index), GetPointF(bottomRearPoint, index),
                            GetPointF(bottomFrontPoint, index),                            
                            GetPointF(temp2, index), pp), indexVal);
                        index++;
                    }
                    break;

                case _UnitType.BASE_UNIT_TYPE:
                default:
                    Console.WriteLine("Invalid unit type", unitType.ToString());
                    // Types that reach this case throw ArgumentException, which escapes
                    // GetProducts and stops the remaining products.
                    throw new ArgumentException("Invalid unit type", unitType.ToString());
            }
            // These run only after a branch has finished without returning or throwing, so every
            // registered product also gets its misc info and UI angles.
            products.CaptureMiscInfo(id, (JObject)misc);
            products.RegisterAnglesForUI(id, pmdt);
        }

        /// <summary>
        /// Copies one named entry from misc into the store as a SizeF whose width and height are
        /// the point's X and Y. A missing entry does nothing. An object adds one detail and an
        /// array adds one per element.
        /// </summary>
        private void captureMiscDetails(string thisUnitId,
                                        ProductStore productStore, string TOKEN_ID, JToken misc)
        {
            JToken temp = misc.Value<JToken>(TOKEN_ID);
            if (temp != null)
            {
                if (temp.Type == JTokenType.Object)
                {
                    PointF tempPointF = GetPointF((JObject)temp);
                    string val = string.Empty;
                    // TT_POINT entries are stored with the value "0". Every other entry must carry
                    // an "id" string, which becomes the stored value.
                    if (TOKEN_ID.Contains("TT_POINT"))
                    { 
                        val = "0";
                    }
                    else
                    {
                        val = temp.Value<JToken>(ID).Value<string>();
                    }
                    productStore.AddMiscDetails(thisUnitId, TOKEN_ID, val,
                        new SizeF(tempPointF));
                }
                else if (temp.Type == JTokenType.Array)
                {
                    // Each array element must be an object that has both X and Y and an "id"; for
                    // example a CONNECTION_POINT array of two objects adds two details under the
                    // same token name.
                    foreach (JToken token in temp.Children())
                    {
                        PointF tokenPointF = GetPointF((JObject)token);
                        var tokenVal = token.Value<JToken>(ID);
                        string val = tokenVal.Value<string>();
                            productStore.AddMiscDetails(thisUnitId, TOKEN_ID, val,
                                new SizeF(tokenPointF));
                    }
                }
            }
        }
    }
}
