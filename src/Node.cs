using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Узел для графа.
/// </summary>
public class Node
{
    /// <summary>
    /// Neighbours are held by reference and links are one-way: adding B to A does not link B back
    /// to A. Every search here compares nodes by reference, since Equals is not overridden.
    /// </summary>
    public Vector3 point;
    public Node[] nodes;
    public string name;
    public ulong id;

    /// <summary>
    /// Конструктор узла - базовый с указанием координат.
    /// </summary>
    /// <param name="point">Point.</param>
    public Node(Vector3 point, string name)
    {
        this.point = point;
        this.name = name;

        this.id = NewId();

    }

    /// <summary>
    /// Конструктор узла - базовый с указанием координат.
    /// </summary>
    /// <param name="point">Point.</param>
    public Node(Vector3 point)
    {
        this.point = point;
        this.id = NewId();

    }
    /// <summary>
    /// Конструктор узла с указанием координат и списка соседних узлов
    /// </summary>
    /// <param name="point">Кординаты</param>
    /// <param name="nodes">Список соседних узлов</param>
    public Node(Vector3 point, Node[] nodes)
    {
        this.point = point;
        this.nodes = nodes;
        this.id = NewId();
    }
    /// <summary>
    /// Конструктор узла с указанием имени узла
    /// </summary>
    /// <param name="name">Имя узла</param>
    public Node(string name)
    {
        this.name = name;

        this.id = NewId();
    }

    /// <summary>
    /// Shared by all nodes and changed only by NewId, so ids are unique only within one run.
    /// </summary>
    private static ulong id_counter = 0;
    /// <summary>
    /// Получить уникальный тдентификатор
    /// </summary>
    /// <returns>Ключ</returns>
    private static ulong NewId()
    {
        id_counter++;
        // The bound is one below ulong.MaxValue, so when the counter reaches the maximum it wraps:
        // this call returns 0 and later ids count up again from 1.
        if (id_counter > 18446744073709551614)
        {
            Debug.LogError("id_counter is too much!");
            id_counter = 0;
        }

        return id_counter;
    }


    /// <summary>
    /// Получить узел из списка совпадающего по ссылке с искомым
    /// </summary>
    /// <param name="n">Узел для проверки</param>
    /// <returns>Совпвдающий узел или null</returns>
    public Node GetNode(Node n)
    {
        if (nodes != null)
        {
            foreach (Node node in nodes)
            {
                if (node == n)
                    return node;
            }
        }

        return null;
    }
    /// <summary>
    /// Проверить существует ли в списке данный узел. Проверка происходит по ссылке.
    /// </summary>
    /// <param name="node">Проверяемый узел</param>
    /// <returns>true или false</returns>
    public bool hasNode(Node node)
    {
        if (node == null)
            return false;

        if (nodes != null)
        {
            foreach (Node n in nodes)
            {
                if (n == node)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Проверить существует ли в списке узел с указанными координатами
    /// </summary>
    /// <param name="point">Координаты искомого узла</param>
    /// <returns>true или false</returns>
    public bool hasNode(Vector3 point)
    {
        if (nodes != null)
        {
            foreach (Node n in nodes)
            {
                if (n != null && n.point == point)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Добавить список узлов
    /// </summary>
    /// <param name="nodeList">Список узлов</param>
    public void addNodes(Node[] nodeList)
    {
        if (nodeList != null)
        {
            if (nodes == null)
            {
                nodes = nodeList;
            }
            else
            {
                List<Node> list = new List<Node>();

                foreach (Node n in nodes)
                    list.Add(n);

                foreach (Node n in nodeList)
                {
                    if (!list.Contains(n))
                        list.Add(n);
                }

                nodes = list.ToArray();
            }
        }
    }
    /// <summary>
    /// Добавить узел в список
    /// </summary>
    /// <param name="node">Узел для добавления</param>
    public void addNode(Node node)
    {
        if (node != null)
        {
            addNodes(new Node[] { node });
        }
    }
    /// <summary>
    /// Найти узел по координатам - поиск рекурсивный.
    /// </summary>
    /// <param name="point">Координаты узла для поиска</param>
    /// <returns>Найденый узел или null</returns>
	public Node findNode(Vector3 point)
    {
        nodesEntered = 0;
        return findNode(this, point);
    }

    /// <summary>
    /// Call budget shared by every search on every graph. Each public entry resets it and the
    /// recursive helpers add one per entered node. Past the limit every further call returns null,
    /// so a large graph can give a partial result.
    /// </summary>
    static float nodesEntered = 0;
    /// <summary>
    /// Depth-first search that returns the first match in the order of each neighbour array.
    /// passedNodes is a throwaway Node whose neighbour array is the visited set, so each node is
    /// entered at most once even when the graph has cycles.
    /// </summary>
    private static Node findNode(Node enterNode, Vector3 point, Node passedNodes)
    {
        nodesEntered++;
        if (nodesEntered > 1000)
        {
            Debug.LogError("Node: overcycling!");
            return null;
        }

        //проверить не проходили ли мы уже через этот узел
        if (passedNodes != null)
        {
            foreach (Node node in passedNodes.nodes)
            {
                if (node == enterNode)
                {
                    return null;
                }
            }
            // addNode copies the whole array, so each visit costs time in proportion to the nodes
            // already seen.
            passedNodes.addNode(enterNode);
        }
        else
        {
            passedNodes = new Node(Vector3.zero, new Node[] { enterNode });
        }

        // Unity's Vector3 == is approximate, so points within about 1e-5 of each other count as
        // equal.
        if (enterNode.point == point)
        {
            return enterNode;
        }
        else
        {
            if (enterNode.nodes != null)
            {
                foreach (Node childNode in enterNode.nodes)
                {
                    Node foundNode = findNode(childNode, point, passedNodes);

                    if (foundNode != null)
                    {
                        return foundNode;
                    }
                }
            }
        }


        return null;
    }
    /// <summary>
    /// Найти узел по координатам - поиск рекурсивный.
    /// </summary>
    /// <param name="enterNode">Узел с которого начинается поиск</param>
    /// <param name="point">Координаты узла для поиска</param>
    /// <returns>Найденый узел или null</returns>
    public static Node findNode(Node enterNode, Vector3 point)
    {
        nodesEntered = 0;
        return findNode(enterNode, point, null);
    }


    /// <summary>
    /// Собирает линии для отрисовки визуализации графа. Visual tool
    /// </summary>
    /// <returns>Массив линий для отрисовки</returns>
    public Vector3[] collectLines()
    {
        return collectLines(this, null);
    }

    /// <summary>
    /// Собирает линии для отрисовки визуализации графа. Visual tool
    /// </summary>
    /// <param name="node">Root node</param>
    /// <returns>Массив линий для отрисовки</returns>
    private static Vector3[] collectLines(Node node, Node passedNodes)
    {
        // Emits two points per link, start then end, so the length is always even. A root with 2
        // links whose child has 1 link gives 6 points. A node already visited adds nothing, but
        // its parent still emits the link into it. Returns null, not an empty array, when the node
        // has no neighbour array.
        if (node == null || node.nodes == null)
        {
            return null;
        }

        if (passedNodes != null)
        {
            if (passedNodes.hasNode(node))
                return null;
        }

        if (passedNodes != null)
        {
            passedNodes.addNode(node);
        }
        else
        {
            passedNodes = new Node(Vector3.zero, new Node[] { node });
        }


        Vector3[] lines = new Vector3[node.nodes.Length * 2];
        for (int i = 0; i < node.nodes.Length; i++)
        {
            lines[i * 2] = node.point;
            lines[i * 2 + 1] = node.nodes[i].point;
        }


        ArrayList arrays = new ArrayList();

        for (int i = 0; i < node.nodes.Length; i++)
        {
            arrays.Add(collectLines(node.nodes[i], passedNodes));
        }

        if (arrays.Count > 0)
        {
            for (int i = 0; i < arrays.Count; i++)
            {
                Vector3[] arr = (Vector3[])arrays[i];
                if (arr != null)
                {
                    Vector3[] arr1 = lines;
                    lines = new Vector3[lines.Length + arr.Length];
                    arr1.CopyTo(lines, 0);
                    arr.CopyTo(lines, arr1.Length);
                }
            }
        }

        return lines;
    }


    /// <summary>
    /// Поиск по координатам, но не точному попаданию, а мягкому, то-есть требуется чтоб точка была в пределах precision
    /// </summary>
    /// <param name="point">Координаты</param>
    public Node[] findNodes(Vector3 point)
    {
        return findNodes(point, 0);
    }

    /// <summary>
    /// Поиск по координатам, но не точному попаданию, а мягкому, то-есть требуется чтоб точка была в пределах precision
    /// </summary>
    /// <param name="point">Координаты</param>
    /// <param name="precision">Насколько мешать от заданного места</param>
    public Node[] findNodes(Vector3 point, float precision)
    {
        nodesEntered = 0;
        return findNodes(this, point, null, precision);
    }

    /// <summary>
    /// Проверить, находится ли вторая точка на расстоянии не больше maxDist от первой
    /// </summary>
    /// <param name="p1">Первоначальная точка Area/Node</param>
    /// <param name="p2">Вторая точка Area/Node (на которую хотим проверить Area/Node)</param>
    /// <param name="maxDist">Границы области вокруг точки</param>
    private static bool isNearPoints(Vector3 p1, Vector3 p2, float maxDist)
    {

        // With zero tolerance the distance test below passes only on an exact match, so Unity's
        // approximate == is used instead, and points within about 1e-5 count as equal.
        if (maxDist == 0 && p1 == p2)
        {
            return true;
        }

        // Inclusive bound: a point exactly maxDist away matches.
        if ((p2 - p1).magnitude <= maxDist)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Поиск по координатам, но не точному попаданию, а мягкому, то-есть требуется чтоб точка была в пределах precision
    /// </summary>
    /// <param name="enterNode">Вход в дерево</param>
    /// <param name="point">Координаты</param>
    /// <param name="precision">Насколько мешать от заданного места</param>
    private static Node[] findNodes(Node enterNode, Vector3 point, Node passedNodes, float precision)
    {
        nodesEntered++;
        if (nodesEntered > 1000)
        {
            Debug.LogError("Node: overcycling!");
            return null;
        }

        //проверить не проходили ли мы уже через этот узел
        if (passedNodes != null)
        {
            foreach (Node node in passedNodes.nodes)
            {
                if (node == enterNode)
                {
                    return null;
                }
            }
            passedNodes.addNode(enterNode);
        }
        else
        {
            passedNodes = new Node(Vector3.zero, new Node[] { enterNode });
        }


        // A matching node is returned alone and its neighbours are not searched, so matches
        // reachable only through another match are never reported.
        if (isNearPoints(enterNode.point, point, precision))
        {
            return new Node[] { enterNode };
        }
        else
        {
            // Branch results are concatenated in search order. Null, not an empty array, means
            // nothing matched.
            Node[] resNodes = null;
            if (enterNode.nodes != null)
            {
                foreach (Node childNode in enterNode.nodes)
                {
                    Node[] foundNode = findNodes(childNode, point, passedNodes, precision);

                    if (foundNode != null)
                    {
                        if (resNodes != null)
                        {
                            Node[] buff = resNodes;

                            resNodes = new Node[buff.Length + foundNode.Length];

                            buff.CopyTo(resNodes, 0);
                            foundNode.CopyTo(resNodes, buff.Length);

                        }
                        else
                        {
                            resNodes = foundNode;
                        }

                    }
                }
            }

            return resNodes;
        }
    }
    /// <summary>
    /// Поиск по координатам с точным попаданием
    /// </summary>
    /// <param name="enterNode">Вход в дерево</param>
    /// <param name="point">Координаты</param>
    private static Node[] findNodes(Node enterNode, Vector3 point, Node passedNodes)
    {
        return findNodes(enterNode, point, passedNodes, 0);
    }

    /// <summary>
    /// Поиск по координатам с точным попаданием
    /// </summary>
    /// <param name="enterNode">Вход в дерево</param>
    /// <param name="point">Координаты</param>
    public static Node[] findNodes(Node enterNode, Vector3 point)
    {
        nodesEntered = 0;
        return findNodes(enterNode, point, null);
    }


    /// <summary>
    /// Получить узлы с заданным именем
    /// </summary>
    /// <param name="nodeName">Имя узла который ищем</param>
    /// <returns>Список узлов с нужным именем</returns>
    public List<Node> GetNodes(string nodeName)
    {
        // Compares names by ordinal string equality over every reachable node, this one included.
        // Returns null rather than an empty list when none match.
        List<Node> res = null;
        Node[] nodes = getNodeList();
        if (nodes != null)
        {
            foreach (Node n in nodes)
            {
                if (n != null)
                {
                    if (n.name == nodeName)
                    {
                        if (res == null)
                        {
                            res = new List<Node>();
                        }

                        res.Add(n);
                    }
                }
            }
        }

        return res;
    }

    /// <summary>
    /// Выбрать первый насел что нашли
    /// </summary>
    public Node GetNode(string nodeName)
    {
        // First in the order GetNodeList yields: this node, then depth-first in neighbour order.
        List<Node> nodes = GetNodes(nodeName);
        if (nodes != null && nodes.Count > 0)
        {
            return nodes[0];
        }

        return null;
    }

    /// <summary>
    /// Получить все узлы
    /// </summary>
    public List<Node> GetNodeList()
    {
        return GetNodeList(this);
    }

    public Node[] getNodeList()
    {
        List<Node> nodeList = GetNodeList(this);
        if (nodeList != null)
            return nodeList.ToArray();

        return null;
    }

    /// <summary>
    /// Получить все узлы
    /// </summary>
    /// <param name="enterNode">Вход в дерево</param>
    public static List<Node> GetNodeList(Node enterNode)
    {
        nodesEntered = 0;
        return GetNodeList(enterNode, null);
    }

    private static List<Node> GetNodeList(Node enterNode, List<Node> passedNodes)
    {
        // Yields this node first, then each unvisited neighbour's subtree in array order, so every
        // reachable node appears exactly once. The budget here is 10000. Past it the branch yields
        // null and the list is incomplete.
        nodesEntered++;
        if (nodesEntered > 10000)
        {
            Debug.LogError("Node: overcycling!");
            return null;
        }

        List<Node> eNodes;

        if (passedNodes != null)
        {
            if (passedNodes.Contains(enterNode))
                return null;

            passedNodes.Add(enterNode);
        }
        else
        {
            eNodes = new List<Node>();
            eNodes.Add(enterNode);

            passedNodes = eNodes;
        }


        // passedNodes is shared by the whole walk, while this list holds only this call's result.
        eNodes = new List<Node>();
        eNodes.Add(enterNode);

        List<Node> resNodes = eNodes;
        if (enterNode.nodes != null)
        {
            foreach (Node childNode in enterNode.nodes)
            {
                List<Node> retNodes = GetNodeList(childNode, passedNodes);

                if (retNodes != null)
                {
                    if (resNodes != null)
                    {
                        resNodes.AddRange(retNodes);
                    }
                    else
                    {
                        resNodes = retNodes;
                    }
                }
            }
        }

        return resNodes;
    }



    public Node GetNearestNode(Vector3 pos)
    {
        return GetNearestNode(this, pos);
    }

    /// <summary>
    /// Обойти все узлы, найти для заданной позиции самый близкий узел
    /// </summary>
    /// <returns>Ближайший узел.</returns>
    /// <param name="nodes">Узлы.</param>
    public static Node GetNearestNode(Node nodes, Vector3 pos)
    {
        // Includes the start node itself. The strict comparison keeps the first node in traversal
        // order among equally near ones.
        Node res = null;

        float curDist = float.MaxValue;
        Node[] nodeList = nodes.getNodeList();
        foreach (Node node in nodeList)
        {
            float dist = (pos - node.point).magnitude;
            if (dist < curDist)
            {
                curDist = dist;
                res = node;
            }
        }

        return res;
    }


    public Vector3[] CollectAxis(Matrix4x4 matrix)
    {
        return CollectAxis(this, matrix);
    }


    /// <summary>
    /// Собрать вектора выходящие из данного узла
    /// </summary>
    /// <param name="node">Узел для которого ищем вектора прямого доступа</param>
    /// <returns>Массив векторов</returns>
    public static Vector3[] CollectAxis(Node node, Matrix4x4 matrix)
    {
        Vector3[] directions = null;
        // Both ends go through the matrix before subtracting, so translation cancels but scale and
        // rotation still apply. Entry i matches nodes[i]. Null when there are no neighbours.
        if (node != null && node.nodes != null && node.nodes.Length > 0)
        {
            directions = new Vector3[node.nodes.Length];
            Vector3 v1_0 = node.point;
            v1_0 = matrix.MultiplyPoint(v1_0);
            for (int i = 0; i < node.nodes.Length; i++)
            {
                Vector3 v1_1 = node.nodes[i].point;
                v1_1 = matrix.MultiplyPoint(v1_1);

                directions[i] = (v1_1 - v1_0);
            }
        }

        return directions;
    }



    public Node GetNodeTo(Vector3 dir, Matrix4x4 matrix)
    {
        // Picks the neighbour whose direction carries the longest projection of dir. Example: for
        // dir (1,0,0), axis (2,0,0) scores 1 and axis (-1,1,0) scores 0, so the first wins.
        Node retNode = null;
        Vector3[] axis = this.CollectAxis(matrix);

        // Starting at 0 with a strict comparison returns null when no neighbour lies ahead of dir,
        // including when dir is zero.
        float maxDist = 0;

        if (axis != null)
        {
            for (int i = 0; i < axis.Length; i++)
            {
                Vector3 ax = axis[i];

                Vector3 proj = Vector3.Project(dir, ax.normalized);

                float dist = proj.magnitude;

                // The sum of two unit vectors is shorter than their difference only when the angle
                // exceeds 90 degrees, so a neighbour behind dir scores 0.
                if ((proj.normalized + ax.normalized).magnitude < (proj.normalized - ax.normalized).magnitude)
                {
                    dist = 0;
                }

                if (dist > maxDist)
                {
                    maxDist = dist;
                    retNode = nodes[i];
                }
            }
        }


        return retNode;
    }

    private static bool HasNode(Node node, List<Node> nodes)
    {
        if (nodes != null && nodes.Count > 0)
        {
            foreach (Node n in nodes)
            {
                if (node == n)
                {
                    return true;
                }
            }
        }

        return false;
    }

    private static List<Node> AddNode(Node node, List<Node> nodes)
    {
        if (!HasNode(node, nodes))
        {
            nodes.Add(node);
        }

        return nodes;
    }

    static int nodesExpanded = 0;

    private static List<Node> GetPath(Node nodeFrom, Node nodeTo, List<Node> doneList)
    {
        // Depth-first search over simple paths. buff holds the nodes on the current path and is
        // copied per call, so sibling branches may pass through each other's nodes. The returned
        // list runs from nodeFrom to nodeTo inclusive.
        List<Node> buff = new List<Node>();
        buff.AddRange(doneList);
        AddNode(nodeFrom, buff);

        List<Node> path = new List<Node>();
        path.Add(nodeFrom);

        if (nodeFrom != nodeTo)
        {
            // nodesExpanded counts over the whole search and is reset only by the public
            // GetPath. Past 1000 the branch yields null, so on large graphs the result can be
            // longer than the shortest path, or null.
            if (nodesExpanded > 1000)
            {
                Debug.Log("OVERFLOW!");
                return null;
            }
            if (nodeFrom.nodes != null)
            {
                nodesExpanded++;
                List<Node> shortestPath = null;
                foreach (Node childNode in nodeFrom.nodes)
                {
                    if (!HasNode(childNode, buff))
                    {
                        List<Node> childPath = GetPath(childNode, nodeTo, buff);

                        if (childPath != null)
                        {
                            // Length counts nodes, not distance. The strict comparison keeps the
                            // first found among equally short paths.
                            if (shortestPath == null || shortestPath.Count > childPath.Count)
                            {
                                shortestPath = childPath;
                            }
                        }
                    }
                }

                if (shortestPath == null)
                {
                    return null;
                }

                path.AddRange(shortestPath);
            }
            else
            {
                return null;
            }
        }

        return path;
    }

    /// <summary>
    /// Создает путь ПО ДЕРЕВУ между nodeFrom и nodeTo
    /// </summary>
    /// <param name="nodeFrom">Точка отправления </param>
    /// <param name="nodeTo">Точка назначения</param>
    public static List<Node> GetPath(Node nodeFrom, Node nodeTo)
    {
        // When nodeFrom equals nodeTo the result is a one-node list.
        List<Node> doneList = new List<Node>();
        doneList.Add(nodeFrom);
        nodesExpanded = 0;

        return GetPath(nodeFrom, nodeTo, doneList);
    }


    public void RemoveNode(Node node)
    {
        RemoveNode(node, this);
    }

    private void RemoveNode(Node node, Node nodeRoot)
    {
        // Only unlinks node from nodeRoot's array, and nodeRoot is always this node here. Other
        // parents keep their links and the removed node keeps its neighbours. Null entries are
        // dropped too.
        if (nodeRoot != null && nodeRoot.nodes != null)
        {
            List<Node> buff = new List<Node>();

            foreach (Node nd in nodeRoot.nodes)
            {
                if (nd != null && nd != node)
                {
                    buff.Add(nd);
                }
            }

            nodeRoot.nodes = buff.ToArray();

            Debug.Log("!.!.!.!.!.! " + node.name + " removed");
        }
    }

    //укоротить дерево, удалить лишние ветки
    public void MergeSameNames()
    {
        //проверить уникальность имен
        List<Node> nodes = GetNodeList(this);
        List<string> names = new List<string>();
        // Holds each name seen twice or more, listed once.
        List<string> names_repeatedonce = new List<string>();

        foreach (Node nd in nodes)
        {
            if (nd != null)
            {
                if (names.Contains(nd.name))
                {
                    if (!names_repeatedonce.Contains(nd.name))
                    {
                        names_repeatedonce.Add(nd.name);
                    }
                }
                else
                {
                    names.Add(nd.name);
                }
            }
        }

        Debug.Log("!.!.!.!.!.!.! MergeSameNames: count=" + names_repeatedonce.Count);
        // The list was taken before any merge, so MergeByName runs once per node that carries a
        // repeated name, not once per name.
        foreach (Node nd in nodes)
        {
            if (nd != null)
            {
                if (names_repeatedonce.Contains(nd.name))
                {
                    MergeByName(nd.name);
                }
            }
        }
    }

    private void MergeByName(string name)
    {
        List<Node> nodes = GetNodeList(this);
        // The first node with the name in traversal order is kept. Every parent link to a later
        // copy is redirected to it, but the copy's own neighbours are not moved over, so nodes
        // reachable only through a copy drop out of the graph. A parent that linked to several
        // copies ends up listing the kept node more than once.
        Node sureNode = null;
        for (int i = 0; i < nodes.Count; i++)
        {
            if (nodes[i] != null)
            {
                if (nodes[i].name == name)
                {
                    if (sureNode != null)
                    {
                        List<Node> parents = GetParents(nodes[i], this);

                        if (parents != null)
                        {
                            foreach (Node n_parent in parents)
                            {
                                if (n_parent != null)
                                {
                                    if (n_parent.nodes != null)
                                    {
                                        for (int j = 0; j < n_parent.nodes.Length; j++)
                                        {
                                            if (n_parent.nodes[j] == nodes[i])
                                            {
                                                Debug.Log("!.!.!.!.!.!.! removed " + n_parent.nodes[j].ToString());
                                                n_parent.nodes[j] = sureNode;
                                            }
                                        }

                                    }
                                }
                            }
                        }
                        else {
                            // A copy with no incoming link, such as the start node, is left as it
                            // is.
                            Debug.LogError("no parents found for " + nodes[i].name);
                        }
                    }
                    else
                    {
                        sureNode = nodes[i];
                    }
                }
            }
        }
    }

    public static List<Node> GetParents(Node nodeChild, Node nodeFrom)
    {
        List<Node> list = GetNodeList(nodeFrom);

        return GetParents(nodeChild, (list != null ? list.ToArray() : null));
    }

    public static List<Node> GetParents(Node nodeChild, Node[] nodes)
    {
        // A parent linking to the child more than once is listed once per link. Returns null, not
        // an empty list, when nothing links to the child.
        List<Node> parents = null;
        if (nodes != null)
        {
            foreach (Node node in nodes)
            {
                if (node != null && node.nodes != null)
                {
                    foreach (Node child in node.nodes)
                    {
                        if (child == nodeChild)
                        {
                            if (parents == null)
                            {
                                parents = new List<Node>();
                            }

                            parents.Add(node);
                        }
                    }
                }
            }
        }

        return parents;
    }

    public static List<Node> GetNoChildNodes(Node nodeFrom)
    {
        List<Node> noChild = new List<Node>();
        List<Node> nodeList = GetNodeList(nodeFrom);
        foreach (Node node in nodeList)
        {
            if (node != null)
            {
                if (node.nodes == null || node.nodes.Length < 1)
                {
                    noChild.Add(node);
                }
            }
        }

        // Returns null instead of an empty list when every node has neighbours.
        if (noChild.Count > 0)
        {
            return noChild;
        }

        return null;
    }

    public List<Node> GetNoChildNodes()
    {
        return GetNoChildNodes(this);
    }

    public static List<Node> GetNoReferedNodes(Node nodeFrom)
    {
        // Empty list, never null, when every node has a parent. The start node is included unless
        // something links back to it. Each check walks the whole graph again, so cost grows with
        // the square of the node count.
        List<Node> noParrents = new List<Node>();
        List<Node> nodeList = GetNodeList(nodeFrom);
        foreach (Node node in nodeList)
        {
            if (GetParents(node, nodeFrom) == null)
            {
                noParrents.Add(node);
            }
        }

        return noParrents;
    }

    public List<Node> GetNoReferedNodes()
    {
        return GetNoReferedNodes(this);
    }

    /// <summary>
    /// Declared without override, so it hides object.ToString. Only calls on a Node-typed
    /// expression produce this text; string concatenation or a call through object gives the type
    /// name.
    /// </summary>
    public string ToString()
    {
        string nds = "none";

        if (nodes != null)
        {
            nds = "{";
            for (int i = 0; i < nodes.Length; i++)
            {
                if (nodes[i] != null)
                    nds += nodes[i].name + " ";
                else
                    nds += "NULL ";
            }
            nds += "}";
        }

        return "[name=" + name + ", id=" + id.ToString() + ", point=" + point.ToString() + ", nodes=" + nds + "]";
    }
}
