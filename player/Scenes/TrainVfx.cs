// The boost effects' prefabs that each racing train's VFX controller loads for its boost (as TrainBoostVFX): the
// shooting star's trail, the whirly wind's streak and clouds, the water's wagons, plane and wave front, the fire's
// flames at each wheel. The thunder drive's particles are all in its fields, as the filling gives them. Made once:
// the templates stay loaded.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    const string BOOSTS = "Prefabs/Trains/Boosts/";

    public static void BoostPrefabs()
    {
        ShootingStarBoost();
        WhirlyWindBoost();
        WaterBoost();
        FireBoost();
    }

    // The shooting star (its second version): the trail it shows while it lasts.
    static void ShootingStarBoost()
    {
        var star = Resources.Load<TrainBoostVFX>(BOOSTS + "ShootingStarVFX_V2");
        var trails = (List<TrailRenderer>)Get(star, "m_ShootingStarTrailRenderers");
        if (trails.Count == 0) trails.Add(Child<TrailRenderer>(star.gameObject, "Trail"));
    }

    // The whirly wind: a wind streak and the clouds.
    static void WhirlyWindBoost()
    {
        var wind = Resources.Load<TrainBoostVFX>(BOOSTS + "WhirlyWindVFX");
        var streaks = (List<TrailRenderer>)Get(wind, "m_WindStreakTrailRenderers");
        if (streaks.Count > 0) return;
        streaks.Add(Child<TrailRenderer>(wind.gameObject, "Streak"));
        ((List<ParticleSystem>)Get(wind, "m_CloudParticleSystems")).Add(Child<ParticleSystem>(wind.gameObject, "Clouds"));
    }

    // The water: three wagons trailing behind the train on the rails, and the water plane over them (a 2×2-cell skew
    // plane, one row of its mesh a wagon: each row's control point holds the row's three vertices); the wave front's
    // particles in their holder.
    static void WaterBoost()
    {
        var water = Resources.Load<TrainBoostVFX>(BOOSTS + "WaterBoostVFX");
        var wagons = (List<Wagon>)Get(water, "m_Wagons");
        if (wagons.Count > 0) return;
        var plane = (SkewPlane)Get(water, "m_WaterPlane");
        var vertices = new List<Vector3>();
        for (int row = 0; row < 3; row++)
        {
            var wagon = Child<Wagon>(water.gameObject, "Wagon" + row);
            wagon.transform.localPosition = new Vector3(0f, 0f, -6f * row);
            wagons.Add(wagon);
            var point = Child<SkewPlaneControlPoint>(plane.gameObject, "Row" + row);
            point.transform.localPosition = wagon.transform.localPosition;
            var subPoints = new List<Transform>();
            for (int column = 0; column < 3; column++)
            {
                var vertex = Child<Transform>(point.gameObject, "Vertex" + column);
                vertex.localPosition = new Vector3(column - 1f, 0f, 0f);
                subPoints.Add(vertex);
                vertices.Add(point.transform.localPosition + vertex.localPosition);
            }
            Set(point, "m_SubControlPoints", subPoints);
            plane.ControlPoints.Add(point);
        }
        ((MeshFilter)Get(plane, "m_MeshFilter")).sharedMesh = new Mesh { vertices = vertices.ToArray() };
        Set(plane, "m_PlaneDimensions", new Vector2(2f, 2f));
        var holder = (Transform)Get(water, "m_ParticleHolder");
        ((List<ParticleSystem>)Get(water, "m_WaveFrontParticles")).Add(Child<ParticleSystem>(holder.gameObject, "WaveFront"));
    }

    // The fire: flames in each wheel's group, which the boost moves onto the train's wheel anchors.
    static void FireBoost()
    {
        var fire = Resources.Load<TrainBoostVFX>(BOOSTS + "FireBoostVFX");
        var flames = (List<ParticleSystem>)Get(fire, "m_FireParticles");
        if (flames.Count > 0) return;
        flames.Add(Child<ParticleSystem>(((Transform)Get(fire, "m_LeftWheelGroup")).gameObject, "Flames"));
        flames.Add(Child<ParticleSystem>(((Transform)Get(fire, "m_RightWheelGroup")).gameObject, "Flames"));
    }
}
