/*
 * Lays out sub-beam lines across the slabs of a model's standard floors, along X or Y as IsX
 * selects. SplitFrameBeams divides each usable slab on its own, and SplitFrameBeamsByJoints also
 * fits the lines to given joints and adds cross lines for joints too far from any line. Both
 * filter slabs, then pass each slab to an edge splitter. For four-edge slabs the splitter divides
 * the two sides that run along EdgeDirec. For other slabs it sorts those sides and derives
 * interior coordinates through DivideCoordinate. Spacing, Tolerance and IsX are shared state read
 * by every step, so set them before either call.
 */
using NSDataContainer;
using NSFramework.NSElement;
using NSFramework.NSModel;
using NSGeo.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SubBeamLayout
{
    class SubBeamGenerator
    {
        const int MIN_INTERVAL = 1000;
        const int MIN_CONSTRURE_MM = 50;

        NSModel model;
        /// <summary>
        /// Backing field of Tolerance; it stays 0 until Tolerance is assigned, because the 50 mm
        /// floor is applied only in the setter.
        /// </summary>
        private double t;
        private bool isX = true;
        public SubBeamGenerator(NSModel model)
        {
            this.model = model;
        }

        public bool IsBent
        {
            get
            {
                // Reports true only when the model exists, has at least one standard floor, and
                // the first floor's element group holds a column; it expects model.Elements to
                // have an entry for that floor.
                if (model == null) return false;
                if (model.StdFloors.Count < 1) return false;
                //找一层，有柱子就行了
                var cols = model.Elements.Where(q => q.Key == model.StdFloors[0]).ElementAt(0).Value.Columns;
                if (cols.Count < 1)
                {
                    return false;
                }
                return true;
            }
        }
        public bool IsX
        {
            get
            { return this.isX; }
            set
            {
                this.isX = value;
            }
        }

        /// <summary>
        /// Direction the generated sub-beams run in; EdgeDirec is the perpendicular direction of
        /// the slab sides they span between.
        /// </summary>
        public Vector3d BeamDirec
        {
            get
            {
                return this.isX ? Vector3d.XAxis : Vector3d.YAxis;
            }
        }

        public Vector3d EdgeDirec
        {
            get
            {
                return this.isX ? Vector3d.YAxis : Vector3d.XAxis;
            }
        }

        public double Spacing { get; set; }

        /// <summary>
        /// Values below MIN_CONSTRURE_MM are raised to it, so assigning 30 stores 50.
        /// </summary>
        public double Tolerance { get { return this.t; } set { this.t = value < MIN_CONSTRURE_MM ? MIN_CONSTRURE_MM : value; } }

        /// <summary>
        /// Rounding step that intervals are floored to: the cast binds to Spacing before the
        /// integer division, so Spacing 350 gives 350/100*10 = 30, 499 gives 40, and anything
        /// outside [100, 500) gives 50.
        /// </summary>
        private int yushu
        {
            get
            {
                //经验公式，设计师要求的
                if (Spacing < 500.0 && Spacing >= 100.0)
                {
                    return (int)Spacing / 100 * 10;
                }
                else return MIN_CONSTRURE_MM;
            }
        }
        /// <summary>
        /// 直接在板边叉，无视柱墙
        /// </summary>
        /// <param name="stds"></param>
        /// <param name="breps"></param>
        /// <returns></returns>
        public Dictionary<NSStdFloor, List<LineCurve>> SplitFrameBeams(List<NSStdFloor> stds = null, List<Brep> breps = null)
        {
            Dictionary<NSStdFloor, List<LineCurve>> stdLinesDic = new Dictionary<NSStdFloor, List<LineCurve>>();
            // A null floor list means every standard floor in the model.
            if (stds == null)
            {
                stds = this.model.StdFloors;
            }

            List<NSSlab> slabs = null;
            foreach (var std in stds)
            {
                var slbs = model.Elements.Where(q => q.Key == std).ElementAt(0).Value.Slabs;

                // Slabs lying in any supplied brep are dropped, and only the rest are split.
                if (breps != null)
                {
                    //三维平面插分不适用
                    List<NSSlab> secondarySlabs = new List<NSSlab>();
                    foreach (var brep in breps)
                    {
                        secondarySlabs.AddRange(slbs.Where(s => s.InRegion(brep)).ToList());
                    }
                    //主要的板
                    slabs = slbs.Except(secondarySlabs).ToList();
                }
                else slabs = slbs;


                List<LineCurve> lines = new List<LineCurve>();
                foreach (var slab in slabs)
                {
                    // Null, hole and mid slabs produce no lines.
                    if (slab == null) continue;
                    //洞口板不处理
                    if (slab.RoomIsHole || slab.SlabIsMid) continue;
                    var newLines = SplitSlabEdges(slab);
                    if (newLines != null && newLines.Count > 0) 
                        lines.AddRange(newLines);
                }
                // Floors that yield no lines get no dictionary entry.
                if(lines.Count>0)
                    stdLinesDic.Add(std, lines);
            }
            return stdLinesDic;
        }
        /// <summary>
        /// 需要矩形板，且两边在同方向
        /// </summary>
        /// <param name="slab"></param>
        /// <returns></returns>
        private List<LineCurve> SplitSlabEdges(NSSlab slab)
        {
            //计算误差，所以需要排除短边影响
            if (slab.Edges == null || !(slab.Edges.Length > 3)) return null;
            // Needs more than three edges. Returns null for curved edges, and for four-sided slabs
            // with a side shorter than 1.5 × Spacing.
            List<LineCurve> subLines = new List<LineCurve>();
            List<Line> edges = new List<Line>();
            bool hasCurve = false;
            foreach (Curve edge in slab.Edges)
            {
                //面不处理曲线
                if (!edge.IsLinear())
                {
                    hasCurve = true;
                    break;
                }
                // Only four-sided slabs are length checked; breaking early leaves fewer than four
                // edges, which the check below turns into null (Spacing 1000 rejects a 1400 side).
                if (slab.Edges.Length == 4 && edge.GetLength() < Spacing * 1.5)
                {
                    break;
                }
                edges.Add((edge as LineCurve).Line);
            }
            if (hasCurve) return null;
            if (edges.Count < 4) //不想考虑上长下短的墙底部板
                return null;
            if (slab.Edges.Length == 4)
            {
                //subBeam 和 edges[0],edges[1] 平行的边线
                edges = edges.OrderBy(l => SubBeamGeoUtilities.CalCulateIncludedAngle(l.UnitTangent, EdgeDirec)).ToList();
                subLines = DivideAndDrawLines(edges[0], edges[1]);
            }
            else
            {
                // Other polygons keep only sides within an included angle of 1 to EdgeDirec,
                // ordered along the beam axis so the first and last bound the span.
                edges = edges.Where(l => SubBeamGeoUtilities.CalCulateIncludedAngle(l.UnitTangent, EdgeDirec) <= 1).ToList();
                edges.Sort((x, y) => IsX ? x.FromX.CompareTo(y.FromX) : x.FromY.CompareTo(y.FromY));
                subLines = DivideAndDrawLines(edges);
            }
            return subLines;
        }

        /// <summary>
        /// 考虑梁的叉法
        /// </summary>
        /// <param name="joints"></param>
        /// <param name="stds"></param>
        /// <param name="breps"></param>
        /// <returns></returns>
        public Dictionary<NSStdFloor, List<List<LineCurve>>> SplitFrameBeamsByJoints(List<NSJoint> joints, out DataContainer<NSJoint> jointDic, List<NSStdFloor> stds = null, List<Brep> breps = null)
        {
            Dictionary<NSStdFloor, List<List<LineCurve>>> stdLinesDic = new Dictionary<NSStdFloor, List<List<LineCurve>>>();
            jointDic = new DataContainer<NSJoint>();
            if (stds == null)
            {
                stds = this.model.StdFloors;
            }
            // Numbers the joint groups; it advances only for floors that reach the end of the
            // loop, so skipped floors leave no gap in the Cindex keys.
            int count = 0;
            foreach (var std in stds)
            {
                // Joints belong to a floor when their parent's reference-plane Z equals the
                // floor's exactly.
                var jnts = joints.Where(q=>q.Parent.referencePlane.OriginZ == std.referencePlane.OriginZ).ToList();
                if(jnts.Count==0)
                    continue;
                //筛选出数目不为0
                var curves = model.Elements.Where(q => q.Key == std).ElementAt(0).Value.Beams.Select(b=>b.Curve).ToList();
                if (curves.Count == 0) continue;
                var slbs = model.Elements.Where(q => q.Key == std).ElementAt(0).Value.Slabs;
                if (slbs.Count == 0) continue;
                //重载已修改后的joint
                List<NSJoint> newJnts = new List<NSJoint>();
                //获取可行的点
                List<int> indexs = new List<int>();
                // Joints lying on an existing beam curve within 1.0 are moved to the point
                // PointIsInCurve returns. The joint objects themselves change, and these joints go
                // straight into the result without shaping sub-beams.
                for (int i = 0; i < jnts.Count; i++)
                {
                    var p = jnts[i].Location;
                    foreach (var c in curves)
                    {
                        if (SubBeamGeoUtilities.PointIsInCurve(c, ref p, 1.0))
                        {
                            jnts[i].Location = p;
                            newJnts.Add(jnts[i]);
                            indexs.Add(i);
                            break;
                        }
                    }
                }
                //删除点
                int j = 0;
                // Indexes are ascending and each removal shifts later items down one, hence the
                // subtraction: indexes 1 and 3 remove items 1 and then 2.
                foreach (var index in indexs)
                {
                    jnts.RemoveAt(index-j++);
                }
                List<NSSlab> slabs = null;
                List<NSJoint> allJoints = null;
                // Joints strictly inside a brep (PointIsIn gives 1) are excluded, along with slabs
                // in a brep.
                if (breps != null)
                {
                    //孔洞不处理
                    //三维平面插分不适用
                    List<NSSlab> secondarySlabs = new List<NSSlab>();
                    List<NSJoint> secondaryJoints = new List<NSJoint>();
                    foreach (var brep in breps)
                    {
                        secondarySlabs.AddRange(slbs.Where(s => s.InRegion(brep)).ToList());
                        //joints
                        secondaryJoints.AddRange(jnts.Where(jt => brep.PointIsIn(jt.Location, 0.0, out _) == 1).ToList());
                    }
                    //主要的板
                    slabs = slbs.Except(secondarySlabs).ToList();
                    allJoints = jnts.Except(secondaryJoints).ToList();
                }
                else
                {
                    slabs = slbs;
                    allJoints = jnts;
                }

                List<LineCurve> lines = new List<LineCurve>();
                List<LineCurve> secLines = new List<LineCurve>();
                foreach (var slab in slabs)
                {
                    if (slab == null) continue;
                    //洞口板不处理
                    if (slab.RoomIsHole || slab.SlabIsMid) continue;
                    if (slab.Edges == null) continue;
                    if (slab.Edges.Length < 4) continue;
                    // Only joints strictly inside this slab are offered to it.
                    var inJoints = allJoints.Where(jt => slab.brep.PointIsIn(jt.Location, 0.0, out _) == 1).ToList();

                    SplitEdgesByPoint(slab, inJoints, out List<LineCurve> newLines,out List<LineCurve> addLines);
                    if (newLines != null && newLines.Count > 0)
                        lines.AddRange(newLines);
                    if (addLines != null && addLines.Count > 0)
                        secLines.AddRange(addLines);
                    // SplitEdgesByPoint replaces entries of this same list with moved clones, so
                    // the snapped joints are the ones stored here.
                    if (inJoints.Count > 0)
                        newJnts.AddRange(inJoints);
                }
                jointDic.Add(new Cindex(count++), newJnts);
                // Each floor maps to two lists: sub-beams first, then the cross lines drawn for
                // distant joints.
                stdLinesDic.Add(std, new List<List<LineCurve>>() { lines,secLines });
            }
            return stdLinesDic; 
        }

        /// <summary>
        /// 有一定的限制条件，要求四条边
        /// 且点线距离不超过一定的范围，这里后期可能需要优化
        /// 
        /// 设计师的进一步规则：一个板内的斜线不考虑
        /// 计算边垂距离取垂直设计方向的垂距，
        /// 点线距离的范围推荐为500左右
        /// </summary>
        /// <param name="slab"></param>
        /// <param name="joints"></param>
        private void SplitEdgesByPoint(NSSlab slab, List<NSJoint> joints,out List<LineCurve> subLines,out List<LineCurve> secLines)
        {
            // Both outputs stay null when the slab is rejected or yields no sub-beams.
            subLines = null;
            secLines = null;
            List<LineCurve> edges = new List<LineCurve>();
            bool hasCurve = false;
            foreach (Curve edge in slab.Edges)
            {
                //面不处理曲线
                if (!edge.IsLinear())
                {
                    hasCurve = true;
                    break;
                }
                // Same rejection rules as SplitSlabEdges. Edges are kept as LineCurve so they can
                // join the sub-beams as snap targets.
                if (slab.Edges.Length == 4 && edge.GetLength() < Spacing*1.5 )
                {
                    break;
                }
                edges.Add((LineCurve)edge);
            }
            if (hasCurve) return;
            if (edges.Count < 4) //不想考虑上长下短的墙底部板
                return;
            List<Line> existLines = new List<Line>();
            if (edges.Count == 4)
            {
                //找到的subbeam 
                existLines = edges.Select(l => l.Line).OrderBy(l => SubBeamGeoUtilities.CalCulateIncludedAngle(l.UnitTangent, EdgeDirec)).ToList();
                subLines = DivideAndDrawLines(existLines[0], existLines[1]);
                if (subLines == null) return;
                //加入外侧的边-
                existLines.RemoveAt(3);
                existLines.RemoveAt(2);
            }
            else
            {
                //如果是曲线不考虑 简单的x轴线
                existLines = edges.Select(l => l.Line).Where(l => SubBeamGeoUtilities.CalCulateIncludedAngle(l.UnitTangent, EdgeDirec) <= 1).ToList();
                if (IsX)
                {
                    existLines.Sort((x, y) => x.FromX.CompareTo(y.FromX));
                }
                else
                {
                    existLines.Sort((x, y) => x.FromY.CompareTo(y.FromY));
                }
                subLines = DivideAndDrawLines(existLines);
                if (subLines == null) return;
            }
            if (subLines.Count == 0) return;
            // Sub-beams come first, so an index below subLines.Count names a sub-beam and higher
            // ones name slab edges.
            var allLines = subLines.Concat(edges).Select(l=>l.Line).ToList();
            //存储index便于修改
            List<int> indexs = new List<int>();
            for (int i = 0; i < joints.Count; i++)
            {
                Point3d loc = joints[i].Location;
                //找最近点
                var points = allLines.Select(l => l.ClosestPoint(loc, true)).ToList();
                //计算每个距离
                var dis = points.Select(p => p.DistanceTo(loc)).ToList();
                var pds = points.Zip(dis, (p, d) => new { P = p, D = d }).OrderBy(l => l.D).ToList();  
                //做个中间过渡，减少误差
                if (pds[0].D <= Tolerance/2 )
                {
                    var temp = joints[i].Clone() as NSJoint;
                    temp.Location = pds[0].P;
                    joints[i] = temp;
                }
                else if (pds[0].D <= Tolerance) 
                {
                    //投影操作，否则会偏离点
                    //新子梁的位置
                    int index = points.IndexOf(pds[0].P);
                    if(index > subLines.Count -1)
                    {
                        var temp = joints[i].Clone() as NSJoint;
                        temp.Location = pds[0].P;
                        joints[i] = temp;
                        continue;
                    }
                    // The sub-beam is redrawn through the joint along BeamDirec, ending where that
                    // direction meets the two bounding sides; the joint itself is not moved.
                    subLines[index] = new LineCurve(SubBeamGeoUtilities.ProjectToLineByVector(loc, BeamDirec, existLines[0]),
                        SubBeamGeoUtilities.ProjectToLineByVector(loc, BeamDirec, existLines[existLines.Count - 1]));
                    // allLines must track the moved sub-beam so later joints measure against its
                    // new position.
                    allLines[index] =  subLines[index].Line;
                }
                else
                {
                    indexs.Add(i);
                }
            }
            secLines = new List<LineCurve>();
            foreach(int index in indexs)
            {
                // Projects the joint along EdgeDirec onto every line, drops Unset results and
                // merges points within 1.0. Sorting by distance makes points[0] the nearest hit
                // and the last entry the fallback far end.
                var ps = allLines.Select(l => SubBeamGeoUtilities.ProjectToLineByVector(joints[index].Location, EdgeDirec,l)).Where(p=>p!= Point3d.Unset).ToList();
                //重载排序距离
                var points = SubBeamGeoUtilities.DistinctPoints(ps, 1.0).OrderBy(p => p.DistanceTo(joints[index].Location)).ToList();
                Point3d pt4 = points[points.Count-1];
                Vector3d vt2 = new Vector3d(points[0] - joints[index].Location);
                // The far end becomes the first intermediate point whose direction from the joint
                // IsParallelTo reports as -1 against the nearest point's direction. The cross line
                // then runs from the nearest hit to that point.
                for (int i = 1; i < points.Count-1; i++) //和第一个共线不做
                {
                    Vector3d vt = new Vector3d(points[i] - joints[index].Location);
                    if (vt2.IsParallelTo(vt) == -1)//共线
                    {
                        pt4 = points[i];
                        break;
                    }
                }
                secLines.Add(new LineCurve(points[0], pt4));
            }
        }

        private List<LineCurve> DivideAndDrawLines(Line l1, Line l2)
        {
            List<LineCurve> newLines = new List<LineCurve>();
            // Sides that IsConnectingLines reports as connected produce null instead of sub-beams.
            if (SubBeamGeoUtilities.IsConnectingLines(l1, l2) != Point3d.Unset) return null;
            //不能相连的线才叉
            Line sLine = l1.Length <= l2.Length ? l1 : l2;
            Line baseLine = sLine;
            Line oLine = l1.Length <= l2.Length ? l2 : l1;
            double xy = 1;
            // Zeroing the beam-axis offset turns baseLine into the span measured only across the
            // beam direction. xy is the sign (+1 or −1) for moving along BeamDirec from the short
            // side toward the long one.
            if (isX)
            {
                baseLine.ToX = baseLine.FromX;
                double m = oLine.FromX - baseLine.FromX;
                xy = m / Math.Abs(m);
            }
            else
            {
                baseLine.ToY = baseLine.FromY;
                double m = oLine.FromY - baseLine.FromY;
                xy = m / Math.Abs(m);
            }
            //不取整反而会求不准
            double cou = Math.Round(baseLine.Length / this.Spacing);
            if (cou > 1)
            {
                //表达式比较长，转化为除法得到总长度和间隔达到某一取整的目的，再取倍数
                double disTance = baseLine.Length / cou - baseLine.Length / cou % yushu;
                disTance = disTance * sLine.Length / baseLine.Length;
                // A vertical plane containing the long side; projecting each division point along
                // ±BeamDirec onto it gives the line's other end.
                Plane pl = new Plane(oLine.From, Vector3d.CrossProduct(oLine.UnitTangent, Vector3d.ZAxis));
                // cou bays need cou − 1 interior lines. For cou ≤ 1 an empty list is returned, not
                // null.
                for (int i = 0; i < cou - 1; i++)
                {
                    Point3d pk = sLine.PointAtLength(disTance * (i + 1));
                    //到另一边
                    Point3d js = Transform.ProjectAlong(pl, xy * BeamDirec) * pk;
                    newLines.Add(new LineCurve(pk, js));
                }
            }
            return newLines;
        }

        /// <summary>
        /// 不规则图像的梁
        /// </summary>
        /// <param name="edges"></param>
        /// <returns></returns>
        private List<LineCurve> DivideAndDrawLines(List<Line> edges)
        {
            if (edges.Count == 0) return null;
            // The first and last sorted sides give the extent along the beam axis, which is also
            // the length of every generated line.
            double begin = this.isX ? edges[0].FromX : edges[0].FromY;
            double end = this.isX ? edges[edges.Count - 1].FromX : edges[edges.Count - 1].FromY;
            double length = end - begin;
            if(length < Spacing ) return null;
            List<LineCurve> newLines = new List<LineCurve>();
            List<double> ys = new List<double>();
            // Both endpoint coordinates across the beam direction are collected, so sub-beams can
            // start at every vertex level of the polygon.
            foreach(Line edge in edges)
            {
                ys.Add(this.isX ? edge.FromY : edge.FromX);
                ys.Add(this.isX ? edge.ToY : edge.ToX);
            }
            //获得已排序的坐标list
            var sorted_Ys = ys.Distinct().OrderBy(q=>q).ToList();
            DivideCoordinate(sorted_Ys);
            // Starting at 1 skips the minimum coordinate, and DivideCoordinate drops the maximum,
            // so lines fall only strictly inside the slab.
            for(int i = 1; i < sorted_Ys.Count;i++)
            {
                Point3d p = Point3d.Unset;
                if (isX)
                {
                    p = new Point3d(edges[0].FromX, sorted_Ys[i], edges[0].FromZ);
                }
                else
                {
                    p = new Point3d(sorted_Ys[i], edges[0].FromY, edges[0].FromZ);
                }
                // Each line starts at the first side's beam-axis coordinate and runs the full
                // extent along BeamDirec.
                newLines.Add(new LineCurve(new Line(p, this.BeamDirec * length)));
            }
            return newLines;
        }

        /// <summary>
        /// 第一个坐标是最小值采用正向加和 传入应为从小到大
        /// 因为传入的是板的边界坐标，所以都是X、Y大于0
        /// </summary>
        /// <param name="coordinate"></param>
        private void DivideCoordinate(List<double> coordinate)
        {
            List<double> removePreList = new List<double>();
            //两个人指针控制，不能或直接修改list
            List<double> addXList = new List<double>();
            bool isLast = false;
            // Walks adjacent gaps of the ascending list. Additions and removals are collected in
            // separate lists and applied after the loop, so indexes stay stable during the walk.
            for (int i = 0; i < coordinate.Count - 1; i++)
            {
                double point = coordinate[i];
                double dis = coordinate[i + 1] - coordinate[i];
                // After a drop, the gap is measured from the previous kept coordinate across the
                // removed one.
                if (isLast)
                {
                    point = coordinate[i - 1];
                    dis = dis + coordinate[i] - coordinate[i - 1];
                }
                // With Spacing 1000, a gap under 500 drops its upper coordinate and marks it for
                // the next step.
                if (dis < this.Spacing / 2.0)
                {
                    removePreList.Add(coordinate[i + 1]);
                    //被删除的下一个也跳出
                    isLast = true;
                    continue;
                }
                else if (isLast)
                {
                    isLast = false;
                }
                // Gaps from Spacing/2 up to 1.5 × Spacing are left as one bay.
                if (dis >= this.Spacing*1.5)
                {
                    // Gap 3200 at Spacing 1000 gives coun 3 and width 1066.67 floored to 1050,
                    // inserting point + 1050 and point + 2100.
                    double coun = Math.Round(dis / Spacing);
                    //进一步处理到整的间隔
                    double disTance = dis / coun - dis / coun % yushu;
                    //计算插入的坐标
                    for (int count = 1; count < coun; count++)
                    {
                        addXList.Add(disTance * count + point);
                    }
                }
            }
            foreach(double b in removePreList)
            {
                coordinate.Remove(b);
            }
            // Drops the current last element. If the top coordinate was already removed for a
            // short gap, this removes the next one down.
            coordinate.RemoveAt(coordinate.Count - 1);
            coordinate.AddRange(addXList);
            // Inserted values always exceed their base coordinate, so after sorting the minimum
            // stays first for the caller to skip.
            coordinate.Sort((x, y) => x.CompareTo(y));
        }
    }
}
