/*
 * Draws items in shuffled rounds: each round returns every element of the original list once, then
 * refills and reshuffles, so duplicates weight the odds. For example, [A, A, B] gives A twice and
 * B once per three draws. An empty input logs an error, and GetNext then throws on index 0.
 */
using System.Collections.Generic;
using TelraTia.Extensions;
using UnityEngine;

public class ProbabilityShuffleBag<T>
{
	protected List<T> m_OriginalList;

	protected List<T> m_CurrentList;

	public ProbabilityShuffleBag(List<T> possibilities)
	{
		m_OriginalList = new List<T>(possibilities);
		m_CurrentList = new List<T>(m_OriginalList);
		m_CurrentList.Shuffle();
		if (m_OriginalList.Count == 0)
		{
			Debug.LogError("There are no elements added to the Probability Shuffle Bag!!!");
		}
	}

	~ProbabilityShuffleBag()
	{
		m_OriginalList.Clear();
		m_CurrentList.Clear();
		m_OriginalList = null;
		m_CurrentList = null;
	}

	public T GetNext()
	{
		if (m_CurrentList.Count == 0)
		{
			m_CurrentList.AddRange(m_OriginalList);
			m_CurrentList.Shuffle();
		}
		T result = m_CurrentList[0];
		m_CurrentList.RemoveAt(0);
		return result;
	}
}
