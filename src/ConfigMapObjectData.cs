using UnityEngine;

/// <summary>
/// 地图对像表: one object placed on a track piece. group and scheme name the piece layout it
/// belongs to.
/// </summary>
public class ConfigMapObjectData : ConfigBase
{
    /// <summary>
    /// Placement and behaviour of the object; what a row leaves out keeps these defaults.
    /// </summary>
    public class Fields
    {
        public Vector3 trans_pos;
        public Quaternion trans_rot = Quaternion.identity;
        public Vector3 trans_scale = Vector3.one;
        /// <summary>Positions of further copies, or null.</summary>
        public Vector3[] inst_coords;
        public Vector3 box_collider_center;
        public Vector3 box_collider_size = Vector3.one;
        public Item.JumpPadParms jump_pad_jpp;
        public ObstacleAi.MotionTypes motion_type;
        public float motion_trigger_distance = ObstacleAi.MotionTriggerDistanceDefault;
        public float motion_move_distance = ObstacleAi.MotionMoveDistanceDefault;
        public float motion_speed = ObstacleAi.MotionSpeedDefault;
        public ObstacleAi.ActionTypes action_type;
        public float action_trigger_distance = ObstacleAi.ActionTriggerDistanceDefault;
        public float action_move_distance = ObstacleAi.ActionMoveDistanceDefault;
        public float action_move_speed = ObstacleAi.ActionMoveSpeedDefault;
        /// <summary>Comma list of animation names.</summary>
        public string anim_name = string.Empty;
        public float anim_trigger_distance = ObstacleAi.AnimTriggerDistanceDefault;
        /// <summary>The object shows only while the run distance is inside this range (0: open).</summary>
        public float active_distance_min;
        public float active_distance_max;
        public ObstacleAi.RotateTypes rotation_type;
        public float rotation_trigger_distance = ObstacleAi.RotationTriggerDistanceDefault;
        public float rotation_angles;
    }

    public int id;
    public int group;
    public int scheme;
    public int item_id;
    /// <summary>Comma list of x positions, one picked at random; empty keeps trans_pos.</summary>
    public string rnd_x;
    public Fields fields;

    public void Init()
    {
        if (fields == null)
        {
            fields = new Fields();
        }
    }
}
